// Stand-in for iTween, the tweening plug-in: Hash, ValueTo, MoveTo and Stop.
// As in the real one, each tween is an iTween component added to the target GameObject. It runs in
// Update on simulated time (Time.deltaTime), so it pauses while the object is inactive and stops
// when it is destroyed; it calls "onupdate" (ValueTo) and "oncomplete" by method name through
// SendMessage on the target ("...target" to name another object, "oncompleteparams" as argument) and
// ends exactly on the target value. Keys read: time (default 1s; 0 ends on the first Update), delay,
// easetype (linear, easeInOutSine; easeOutExpo, iTween's default, when absent), looptype (loop and
// pingPong never end; as in iTween "oncomplete" is sent at the end of each cycle), from/to (float,
// Vector2, Vector3, Color), position (Vector3 or Transform) or x/y/z and islocal for MoveTo. Look and
// path options (looktarget, looktime, orienttopath...) are ignored.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeInOutSine, easeOutExpo, linear }
    public enum LoopType { none, loop, pingPong }

    const float DefaultTime = 1f;
    const EaseType DefaultEase = EaseType.easeOutExpo;

    enum Kind { Float, Vector2, Vector3, Color }

    Hashtable args;
    string type;
    float time, delay, runningTime;
    EaseType easeType = DefaultEase;
    LoopType loopType = LoopType.none;
    bool isLocal, started, reverse, disposed;
    Kind kind;
    Vector4Value from, to;

    // ---- the plug-in's API ----

    /// <summary>A Hashtable of key/value pairs: Hash("time", 1f, "to", 2f).</summary>
    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        var table = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length; i += 2) table.Add(args[i], args[i + 1]);
        return table;
    }

    /// <summary>Tweens a value from "from" to "to", sending each step to "onupdate".</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        if (!args.Contains("onupdate") || !args.Contains("from") || !args.Contains("to"))
        {
            Debug.LogError("iTween Error: ValueTo() requires an 'onupdate' callback function and a 'from' and 'to' property.  The supplied 'onupdate' callback must accept a single argument that is the same type as the supplied 'from' and 'to' properties!");
            return;
        }
        args["type"] = "value";
        Launch(target, args);
    }

    /// <summary>Moves the target to "position" (or "x", "y", "z"), in local space when "islocal" is true.</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        var t = args["position"] as Transform;
        if (t != null) args["position"] = t.position;
        args["type"] = "move";
        Launch(target, args);
    }

    /// <summary>Stops and destroys every tween on the target.</summary>
    public static void Stop(GameObject target)
    {
        if (target == null) return;
        foreach (var tween in target.GetComponents<iTween>()) tween.Dispose();
    }

    // ---- setup ----

    static Hashtable CleanArgs(Hashtable args)
    {
        var clean = new Hashtable(args.Count);
        foreach (DictionaryEntry e in args)
        {
            object v = e.Value;
            if (v is int) v = (float)(int)v;
            else if (v is double) v = (float)(double)v;
            clean[e.Key] = v;
        }
        return clean;
    }

    static void Launch(GameObject target, Hashtable args)
    {
        if (target == null)
        {
            Debug.LogError("iTween Error: the target GameObject is null.");
            return;
        }
        var tween = target.AddComponent<iTween>();
        tween.RetrieveArgs(args);
    }

    void RetrieveArgs(Hashtable a)
    {
        args = a;
        type = (string)a["type"];
        time = a.Contains("time") ? Convert.ToSingle(a["time"]) : DefaultTime;
        delay = a.Contains("delay") ? Convert.ToSingle(a["delay"]) : 0f;
        if (a.Contains("easetype")) easeType = ParseEnum<EaseType>(a["easetype"], DefaultEase);
        if (a.Contains("looptype")) loopType = ParseEnum<LoopType>(a["looptype"], LoopType.none);
        isLocal = a.Contains("islocal") && (bool)a["islocal"];
        if (type == "move")
        {
            // Conflicts as in iTween: a new move replaces the moves already on the object.
            foreach (var other in gameObject.GetComponents<iTween>())
                if (other != this && other.type == "move") other.Dispose();
        }
    }

    static T ParseEnum<T>(object value, T fallback) where T : struct
    {
        if (value is T) return (T)value;
        T parsed;
        if (value != null && Enum.TryParse(value.ToString(), true, out parsed)) return parsed;
        return fallback;
    }

    /// <summary>Reads the start and end values when the tween starts (after its delay).</summary>
    bool TweenStart()
    {
        if (type == "value")
        {
            object f = args["from"], t = args["to"];
            if (f is float && t is float) kind = Kind.Float;
            else if (f is Vector3 && t is Vector3) kind = Kind.Vector3;
            else if (f is Vector2 && t is Vector2) kind = Kind.Vector2;
            else if (f is Color && t is Color) kind = Kind.Color;
            else
            {
                Debug.LogError("iTween Error: ValueTo() 'from' and 'to' must be of one supported type (float, Vector2, Vector3, Color), not " + f.GetType().Name + " and " + t.GetType().Name + ".");
                return false;
            }
            from = Vector4Value.Of(f);
            to = Vector4Value.Of(t);
        }
        else
        {
            kind = Kind.Vector3;
            Vector3 start = isLocal ? transform.localPosition : transform.position;
            Vector3 end = start;
            if (args.Contains("position")) end = (Vector3)args["position"];
            if (args.Contains("x")) end.x = Convert.ToSingle(args["x"]);
            if (args.Contains("y")) end.y = Convert.ToSingle(args["y"]);
            if (args.Contains("z")) end.z = Convert.ToSingle(args["z"]);
            from = Vector4Value.Of(start);
            to = Vector4Value.Of(end);
        }
        started = true;
        return true;
    }

    // ---- running ----

    void Update()
    {
        if (disposed) return;
        if (args == null) { Dispose(); return; } // a copy made by Instantiate carries no tween
        float dt = Time.deltaTime;
        if (!started)
        {
            if (delay > 0f)
            {
                delay -= dt;
                if (delay > 0f) return;
                dt = -delay; // the part of this frame past the delay
            }
            if (!TweenStart()) { Dispose(); return; }
        }

        runningTime += dt;
        // A hair of tolerance so that a tween of n frames' length ends on the n-th frame despite
        // float sums, as a wait of the same length does.
        if (time <= 0f || runningTime >= time - 1e-5f)
        {
            TweenComplete();
            return;
        }
        float p = runningTime / time;
        ApplyValue(reverse ? 1f - p : p);
    }

    void TweenComplete()
    {
        ApplyValue(reverse ? 0f : 1f);
        if (disposed) return;
        if (loopType == LoopType.none) Dispose();
        else
        {
            if (loopType == LoopType.pingPong) reverse = !reverse;
            runningTime = 0f;
        }
        Callback("oncomplete");
    }

    void ApplyValue(float percentage)
    {
        float e = percentage <= 0f ? 0f : percentage >= 1f ? 1f : Ease(easeType, percentage);
        var v = Vector4Value.Lerp(from, to, e);
        if (percentage >= 1f) v = to;
        else if (percentage <= 0f) v = from;
        object value = v.As(kind);
        if (type == "move")
        {
            if (isLocal) transform.localPosition = (Vector3)value; else transform.position = (Vector3)value;
            Callback("onupdate");
        }
        else Callback("onupdate", value);
    }

    static float Ease(EaseType ease, float t)
    {
        switch (ease)
        {
            case EaseType.linear: return t;
            case EaseType.easeOutExpo: return 1f - Mathf.Pow(2f, -10f * t);
            default: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f); // easeInOutSine
        }
    }

    void Callback(string name) { Callback(name, args[name + "params"]); }

    void Callback(string name, object argument)
    {
        if (!args.Contains(name)) return;
        var method = args[name] as string;
        if (method == null)
        {
            Debug.LogError("iTween Error: Callback method references must be passed as a String!");
            Dispose();
            return;
        }
        var target = args.Contains(name + "target") ? args[name + "target"] as GameObject : gameObject;
        if (target == null) return;
        target.SendMessage(method, argument, SendMessageOptions.DontRequireReceiver);
    }

    void Dispose()
    {
        if (disposed) return;
        disposed = true;
        Destroy(this);
    }

    /// <summary>A tweened value as four floats.</summary>
    struct Vector4Value
    {
        public float x, y, z, w;

        public static Vector4Value Of(object o)
        {
            if (o is float) return new Vector4Value { x = (float)o };
            if (o is Vector2) { var v = (Vector2)o; return new Vector4Value { x = v.x, y = v.y }; }
            if (o is Vector3) { var v = (Vector3)o; return new Vector4Value { x = v.x, y = v.y, z = v.z }; }
            var c = (Color)o;
            return new Vector4Value { x = c.r, y = c.g, z = c.b, w = c.a };
        }

        public static Vector4Value Lerp(Vector4Value a, Vector4Value b, float t)
        {
            return new Vector4Value { x = a.x + (b.x - a.x) * t, y = a.y + (b.y - a.y) * t, z = a.z + (b.z - a.z) * t, w = a.w + (b.w - a.w) * t };
        }

        public object As(Kind kind)
        {
            switch (kind)
            {
                case Kind.Float: return x;
                case Kind.Vector2: return new Vector2(x, y);
                case Kind.Vector3: return new Vector3(x, y, z);
                default: return new Color(x, y, z, w);
            }
        }
    }
}
