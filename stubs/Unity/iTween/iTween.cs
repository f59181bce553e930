// Stand-in for iTween, the tweening plug-in: Hash, ValueTo, MoveTo and Stop.
// As in the real one, each tween is an iTween component added to the target GameObject. It runs in
// Update on simulated time (Time.deltaTime), so it pauses while the object is inactive and stops
// when it is destroyed; it calls "onupdate" (ValueTo) and "oncomplete" by method name through
// SendMessage on the target ("...target" to name another object) and ends exactly on the target
// value. Keys read, those the scripts pass: time (default 1s; 0 ends on the first Update), easetype
// (linear, easeInOutSine; easeOutExpo, iTween's default, when absent), looptype (loop and pingPong
// never end; as in iTween "oncomplete" is sent at the end of each cycle), from/to (float) for
// ValueTo, position (Vector3 or Transform) and islocal for MoveTo. Look options (looktime...) are
// ignored.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeInOutSine, easeOutExpo, linear }
    public enum LoopType { none, loop, pingPong }

    const float DefaultTime = 1f;
    const EaseType DefaultEase = EaseType.easeOutExpo;

    Hashtable args;
    string type;
    float time, runningTime;
    EaseType easeType = DefaultEase;
    LoopType loopType = LoopType.none;
    bool isLocal, started, reverse, disposed;
    Vector3 from, to;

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

    /// <summary>Moves the target to "position", in local space when "islocal" is true.</summary>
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

    /// <summary>Reads the start and end values when the tween starts (a value as x).</summary>
    bool TweenStart()
    {
        if (type == "value")
        {
            object f = args["from"], t = args["to"];
            if (!(f is float && t is float))
            {
                Debug.LogError("iTween Error: ValueTo() 'from' and 'to' must be floats, not " + f.GetType().Name + " and " + t.GetType().Name + ".");
                return false;
            }
            from = new Vector3((float)f, 0f, 0f);
            to = new Vector3((float)t, 0f, 0f);
        }
        else
        {
            from = isLocal ? transform.localPosition : transform.position;
            to = args.Contains("position") ? (Vector3)args["position"] : from;
        }
        started = true;
        return true;
    }

    // ---- running ----

    void Update()
    {
        if (disposed) return;
        if (args == null) { Dispose(); return; } // a copy made by Instantiate carries no tween
        if (!started && !TweenStart()) { Dispose(); return; }

        runningTime += Time.deltaTime;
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
        Callback("oncomplete", null);
    }

    void ApplyValue(float percentage)
    {
        float e = percentage <= 0f ? 0f : percentage >= 1f ? 1f : Ease(easeType, percentage);
        var v = percentage >= 1f ? to : percentage <= 0f ? from : Vector3.LerpUnclamped(from, to, e);
        if (type == "move")
        {
            if (isLocal) transform.localPosition = v; else transform.position = v;
            Callback("onupdate", null);
        }
        else Callback("onupdate", v.x);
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
}
