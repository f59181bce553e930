// The start: a console program standing in for the Unity player. It builds the main scene in code,
// runs the simulated frame loop and takes typed commands in place of mouse and keyboard (README.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MiroRix.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PlayerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            StartScene(args.Contains("--steam"));
            Console.WriteLine(Windows());
            string line;
            while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0) continue;
                Console.WriteLine("> " + line);
                Console.Write(Execute(line));
                if (Engine.quitRequested) break;
                Console.WriteLine(Windows());
            }
        }

        /// <summary>Builds the main scene (the objects that the singletons and SceneManager's fields expect) and starts it;
        /// the Steam build is the settings asset with platformType Steam.</summary>
        public static void StartScene(bool steam = false)
        {
            if (steam) DoomstarSettings.Instance.platformType = DoomstarSettings.PlatformType.Steam;
            Builder.Scene(typeof(SceneManager), typeof(WindowManager), typeof(AudioManager), typeof(AssetsManager),
                typeof(ServerManager), typeof(InputManager), typeof(Camera));
            Settle();
        }

        /// <summary>
        /// Two simulated seconds of frames, and on until no HTTP request has been in flight for one
        /// simulated second (what an answer starts: a window's close, a next request).
        /// </summary>
        public static void Settle()
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            float time = 0, quiet = 0;
            while ((time < 2f || quiet < 1f) && !Engine.quitRequested && DateTime.UtcNow < deadline)
            {
                Engine.Frame();
                time += Engine.FrameTime;
                quiet = Engine.RequestsInFlight > 0 ? 0 : quiet + Engine.FrameTime;
                if (Engine.RequestsInFlight > 0) System.Threading.Thread.Sleep(2);
            }
        }

        public static string Windows()
        {
            var open = WindowManager.instance == null ? new List<Window>() : WindowManager.instance.GetCurrentWindows();
            return "[windows] " + string.Join(", ", open.Select(w => w.GetType().Name));
        }

        /// <summary>Runs one typed command and the frames after it; returns what it prints.</summary>
        public static string Execute(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string result = "";
            try
            {
                switch (parts[0])
                {
                    case "show": result = Show(); break;
                    case "click": Done(Click(Widget(parts[1])), parts[1]); break;
                    case "type": Done(SetText(Widget(parts[1]), parts.Length > 2 ? parts[2] : ""), parts[1]); break;
                    case "toggle": Done(((Toggle)Widget(parts[1])).Click(parts[2] == "on"), parts[1]); break;
                    case "slide": Done(((Slider)Widget(parts[1])).Slide(Number(parts[2])), parts[1]); break;
                    case "pick": Done(((Dropdown)Widget(parts[1])).Pick((int)Number(parts[2])), parts[1]); break;
                    case "key": Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), parts[1], true)); break;
                    case "tile": Board.ClickTile((int)Number(parts[1]), (int)Number(parts[2])); break;
                    case "slot": Board.ClickSlot((int)Number(parts[1])); break;
                    case "wait": Engine.Run(Number(parts[1])); break;
                    case "quit": Application.Quit(); return result;
                    default: return "Unknown command: " + parts[0] + "\n";
                }
            }
            catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is InvalidCastException || e is FormatException)
            {
                return e.Message + "\n";
            }
            Settle();
            return result;
        }

        static void Done(bool taken, string name)
        {
            if (!taken) throw new ArgumentException(name + " does not take input now");
        }

        static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        // ---- widgets, named Owner.field (Owner#n for the n-th active one) ----
        static readonly Type[] widgetTypes = { typeof(Button), typeof(Toggle), typeof(Slider), typeof(Dropdown), typeof(InputField) };
        static bool IsWidget(object o) { return o is Component && widgetTypes.Any(t => t.IsInstanceOfType(o)); }

        static List<MonoBehaviour> Owners()
        {
            var game = typeof(SceneManager).Assembly;
            return Engine.SceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.GetComponents<MonoBehaviour>()).Where(m => m.enabled && m.GetType().Assembly == game).ToList();
        }

        static IEnumerable<KeyValuePair<string, Component>> Fields(MonoBehaviour owner, Func<object, bool> wanted)
        {
            for (var t = owner.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(owner);
                    if (v is IList && !(v is string))
                    {
                        int i = 0;
                        foreach (var item in (IList)v)
                        {
                            if (wanted(item) && ((Component)item)) yield return new KeyValuePair<string, Component>(f.Name + "[" + i + "]", (Component)item);
                            i++;
                        }
                    }
                    else if (wanted(v) && ((Component)v)) yield return new KeyValuePair<string, Component>(f.Name, (Component)v);
                }
            foreach (var path in Builder.ViewWidgets(owner.GetType()))
            {
                var t = owner.transform.Find(path);
                var w = t == null ? null : t.GetComponent<Selectable>();
                if (w && wanted(w)) yield return new KeyValuePair<string, Component>(path.Substring(path.LastIndexOf('/') + 1), w);
            }
        }

        /// <summary>Every active owner's widgets (or labels) that are active, as Owner.field.</summary>
        static List<KeyValuePair<string, Component>> Named(Func<object, bool> wanted)
        {
            var result = new List<KeyValuePair<string, Component>>();
            foreach (var group in Owners().GroupBy(o => o.GetType().Name))
            {
                int n = 0;
                foreach (var owner in group)
                {
                    n++;
                    string prefix = group.Key + (group.Count() > 1 ? "#" + n : "") + ".";
                    foreach (var kv in Fields(owner, wanted))
                        if (kv.Value.gameObject.activeInHierarchy && result.All(r => r.Value != kv.Value))
                            result.Add(new KeyValuePair<string, Component>(prefix + kv.Key, kv.Value));
                }
            }
            return result;
        }

        static Component Widget(string name)
        {
            var dot = name.IndexOf('.');
            if (dot < 0) throw new ArgumentException("Name a widget as Owner.field: " + name);
            var ownerName = name.Substring(0, dot);
            int n = 1;
            var hash = ownerName.IndexOf('#');
            if (hash >= 0) { n = int.Parse(ownerName.Substring(hash + 1)); ownerName = ownerName.Substring(0, hash); }
            var owner = Owners().Where(o => o.GetType().Name == ownerName).Skip(n - 1).FirstOrDefault();
            if (owner == null) throw new ArgumentException("No active " + ownerName + (hash >= 0 ? " #" + n : ""));
            var widget = Fields(owner, o => o is Component).FirstOrDefault(kv => kv.Key == name.Substring(dot + 1)).Value;
            if (widget == null) throw new ArgumentException(ownerName + " has no widget " + name.Substring(dot + 1));
            if (!widget.gameObject.activeInHierarchy) throw new ArgumentException(name + " is not active");
            return widget;
        }

        static bool Click(Component w)
        {
            if (w is Button) return ((Button)w).Click();
            if (w is Toggle) return ((Toggle)w).Click();
            throw new ArgumentException(w.GetType().Name + " is not clicked");
        }

        static bool SetText(Component w, string text)
        {
            if (w is InputField) return ((InputField)w).TypeText(text);
            throw new ArgumentException(w.GetType().Name + " takes no text");
        }

        static string Describe(Component w)
        {
            var s = w as Selectable;
            string off = s != null && !s.interactable ? " (disabled)" : "";
            if (w is Toggle) return (((Toggle)w).isOn ? " [on]" : " [off]") + off;
            if (w is Slider) return " = " + ((Slider)w).value.ToString("0.##", CultureInfo.InvariantCulture) + off;
            if (w is InputField) return " \"" + ((InputField)w).text + "\"" + off;
            if (w is Dropdown) return " = " + ((Dropdown)w).value + off;
            return off;
        }

        /// <summary>A label in a faded-out canvas group is not seen.</summary>
        static bool Faded(Component c)
        {
            var group = c.GetComponentInParent<CanvasGroup>();
            return group != null && group.alpha == 0;
        }

        static string LabelText(object o)
        {
            if (o is TMP_Text) return ((TMP_Text)o).text;
            if (o is Text) return ((Text)o).text;
            return null;
        }

        public static string Show()
        {
            var sb = new System.Text.StringBuilder();
            foreach (var kv in Named(IsWidget)) sb.AppendLine("  " + kv.Key + Describe(kv.Value));
            foreach (var kv in Named(o => !string.IsNullOrEmpty(LabelText(o)) && !Faded((Component)o)))
                sb.AppendLine("  " + kv.Key + ": " + LabelText(kv.Value).Replace("\n", " / "));
            sb.Append(Board.Show());
            return sb.ToString();
        }
    }
}
