// The start (Unity's part): settings, the frame loop in game time, commands on stdin and the screen printout.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Player
{
    public static class Program
    {
        public const string Usage =
            "commands: screen | wait SECONDS | tap | key KEYCODE | click NAME | toggle NAME on|off | type NAME TEXT | swipe left|right | open WINDOW | away | extras | quit";

        /// <summary>dotnet run --project player -- [--data DIR] [--server URL] [extras]; commands on stdin until quit or EOF.</summary>
        public static int Main(string[] args)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var rest = Scene.ApplySettings(args);
            var o = Console.Out;
            if (rest.Contains("extras")) { Scene.Extras(o); return 0; }
            Scene.Build();
            o.WriteLine($"player: data {Path.GetFullPath(Host.DataFolder)}, server {Scene.Get<string>(NetworkController.Instance, "_serverUrl")}");
            o.WriteLine(Usage);
            var cmd = new Commands(o);
            string line;
            while ((line = Console.In.ReadLine()) != null)
                if (!cmd.Run(line)) break;
            Host.LeaveApp(); // quitting a phone app leaves it first
            PlayerPrefs.Save(); // Unity writes PlayerPrefs when the application quits
            return 0;
        }
    }

    /// <summary>One command a line; each is echoed with a "> " prefix so a log reads like a session.</summary>
    public class Commands
    {
        readonly TextWriter o;
        public Commands(TextWriter output) { o = output; }

        /// <summary>Runs one command line; false for quit.</summary>
        public bool Run(string line)
        {
            string raw = line.TrimStart();
            line = line.Trim();
            if (line.Length == 0) return true;
            o.WriteLine("> " + line);
            if (line.StartsWith("#")) return true;
            var parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string verb = parts[0].ToLowerInvariant(), arg = parts.Length > 1 ? parts[1].Trim() : "";
            try
            {
                switch (verb)
                {
                    case "quit": case "exit": return false;
                    case "screen": View.Print(o); break;
                    case "wait":
                        if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var s) || s < 0) { o.WriteLine("usage: wait SECONDS"); break; }
                        Host.Run(s); break;
                    case "tap": Host.Tap(); Host.Frame(); Host.Frame(); break;
                    case "key":
                        if (!Enum.TryParse<KeyCode>(arg, true, out var k)) { o.WriteLine("unknown key " + arg); break; }
                        Host.PressKey(k); Host.Frame(); Host.Frame(); break;
                    case "click": Click(arg); break;
                    case "toggle": Toggle(arg); break;
                    case "type": Type(raw.Substring(parts[0].Length).TrimStart()); break;
                    case "swipe": Swipe(arg); break;
                    case "away": Host.LeaveApp(); Host.Frame(); Host.ReturnToApp(); Host.Frame(); break;
                    case "extras": Scene.Extras(o); break;
                    case "open": // a window nothing in the scripts opens (EnableNotifications), through the game's own queue
                        if (!Enum.TryParse<eWindowName>(arg, true, out var wn) || wn == eWindowName.None) { o.WriteLine("unknown window " + arg); break; }
                        UIController.OpenWindow(wn); Host.Frame(); break;
                    case "help": o.WriteLine(Program.Usage); break;
                    default: o.WriteLine("unknown command; " + Program.Usage); break;
                }
            }
            catch (Exception e)
            {
                o.WriteLine($"error: {e.GetType().Name}: {e.Message}");
                Host.Log.WriteLine(e);
            }
            return true;
        }

        /// <summary>Components T in these windows whose path (Window/child/...) equals NAME or ends with /NAME.</summary>
        static List<(string path, T c)> Find<T>(string name, IEnumerable<WindowViewBase> windows) where T : Component
        {
            var res = new List<(string, T)>();
            foreach (var w in windows)
                foreach (var c in w.GetComponentsInChildren<T>(true))
                {
                    var p = View.PathIn(w, c.transform);
                    if (p == name || p.EndsWith("/" + name) || View.Clean(c.name) == name) res.Add((p, c));
                }
            return res;
        }

        /// <summary>
        /// The usable match (active, interactable) in the window on top, else the first, else a "not found"
        /// message. The window on top takes the pointer, as its full-screen panel does in Unity.
        /// </summary>
        T Pick<T>(string name, Func<T, bool> usable, string kind) where T : Component
        {
            var top = View.TopWindow();
            var all = Find<T>(name, View.OpenWindows().Where(w => w == top));
            if (all.Count == 0)
            {
                var under = Find<T>(name, View.OpenWindows().Where(w => w != top));
                o.WriteLine(under.Count == 0 ? $"no {kind} '{name}' in the open windows"
                    : $"no {kind} '{name}' in the window on top, {top.GetType().Name}: {under[0].path} is covered by it");
                return null;
            }
            var ok = all.Where(x => usable(x.c)).ToList();
            if (ok.Count > 1) o.WriteLine($"({ok.Count} {kind}s match '{name}', using {ok[0].path})");
            if (ok.Count == 0)
            {
                var x = all[0];
                o.WriteLine($"{kind} {x.path} can't be used: " + (!x.c.gameObject.activeInHierarchy ? "hidden" : "not interactable"));
                return null;
            }
            return ok[0].c;
        }

        static bool Usable(Selectable s) => s.IsActive() && s.IsInteractable();

        void Click(string name)
        {
            var b = Pick<Button>(name, Usable, "button");
            if (b == null) return;
            if (!b.Press()) o.WriteLine("button not pressable");
            Host.Frame();
        }

        void Toggle(string arg)
        {
            var p = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (p.Length != 2 || (p[1] != "on" && p[1] != "off")) { o.WriteLine("usage: toggle NAME on|off"); return; }
            var t = Pick<Toggle>(p[0], Usable, "toggle");
            if (t == null) return;
            t.isOn = p[1] == "on"; // raises onValueChanged when the value changes
            Host.Frame();
        }

        /// <summary>
        /// Replaces the field's text as a keyboard would: backspaces over the old text, then each char
        /// through onValidateInput, each change raising onValueChanged (InputField.Type).
        /// </summary>
        void Type(string arg)
        {
            var p = arg.Split(' ', 2);
            var f = Pick<InputField>(p[0], Usable, "input");
            if (f == null) return;
            f.Select();
            f.Type(new string('\b', (f.text ?? "").Length) + (p.Length > 1 ? p[1] : ""));
            o.WriteLine($"{p[0]} now {View.Q(f.text)}");
            Host.Frame();
        }

        /// <summary>Drives the drag handlers of the swipe target (UIScrollRect or PointerOnObject) of the window on top.</summary>
        void Swipe(string dir)
        {
            if (dir != "left" && dir != "right") { o.WriteLine("usage: swipe left|right"); return; }
            var w = View.TopWindow();
            Component target = !w ? null : w.GetComponentsInChildren<UIScrollRect>(false).FirstOrDefault(c => c.isActiveAndEnabled)
                ?? (Component)w.GetComponentsInChildren<PointerOnObject>(false).FirstOrDefault(c => c.isActiveAndEnabled);
            if (target == null) { o.WriteLine("nothing to swipe in the window on top"); return; }
            var d = new Vector2(dir == "left" ? -200f : 200f, 0);
            var start = new Vector2(Screen.width / 2f, Screen.height / 2f);
            var e = new PointerEventData(EventSystem.current) { position = start, pressPosition = start, delta = d };
            (target as IPointerDownHandler)?.OnPointerDown(e);
            (target as IBeginDragHandler)?.OnBeginDrag(e);
            e.position = start + d;
            (target as IDragHandler)?.OnDrag(e);
            (target as IEndDragHandler)?.OnEndDrag(e);
            (target as IPointerUpHandler)?.OnPointerUp(e);
            o.WriteLine($"swiped {dir} on {View.PathIn(target.GetComponentInParent<WindowViewBase>(), target.transform)}");
            Host.Frame();
        }
    }

    /// <summary>What the screen shows, one line per object.</summary>
    public static class View
    {
        public static string V(Vector3 p) => string.Format(CultureInfo.InvariantCulture, "({0:0.##},{1:0.##})", p.x, p.y);
        public static string Clean(string n) => n.Replace("(Clone)", "").Trim();
        public static string Q(string s) => "\"" + s.Replace("\n", "\\n") + "\"";

        public static IEnumerable<WindowViewBase> OpenWindows()
        {
            var ui = Scene.UI;
            if (!ui) yield break;
            for (int i = 0; i < ui.transform.childCount; i++)
            {
                var t = ui.transform.GetChild(i);
                var w = t.GetComponent<WindowViewBase>();
                if (w && t.gameObject.activeSelf) yield return w;
            }
        }

        /// <summary>The open window drawn on top: the active UIController child with the highest sibling index.</summary>
        public static WindowViewBase TopWindow() => OpenWindows().LastOrDefault();

        public static string PathIn(WindowViewBase w, Transform t)
        {
            var names = new List<string>();
            for (; t != null && (w == null || t != w.transform); t = t.parent) names.Add(Clean(t.name));
            if (w) names.Add(w.GetType().Name);
            names.Reverse();
            return string.Join("/", names);
        }

        public static void Print(TextWriter o)
        {
            var gm = DefaultObject<IGameManager>.Value;
            o.WriteLine($"-- time {Time.unscaledTime:0.##}s (game {Time.time:0.##}s) timeScale {Time.timeScale:0.##} " +
                        (gm == null ? "" : gm.IsInMenu() ? "in menu" : $"in game, planets passed {gm.PlanetPassedCount()}"));
            Audio(o);
            foreach (var w in OpenWindows())
            {
                o.WriteLine($"window {w.GetType().Name}");
                Ui(o, w, w.transform, "  ");
            }
            World(o);
        }

        /// <summary>What is heard: the music (clip, playing or not, volume, muted) and the sounds playing now.</summary>
        static void Audio(TextWriter o)
        {
            foreach (var r in Host.Roots)
            {
                var m = r.GetComponent<Music>();
                var a = m ? Scene.Get<AudioSource>(m, "_audio") : null;
                if (a) o.WriteLine($"music {(a.clip ? a.clip.name : "none")} {(a.isPlaying ? "playing" : "stopped")} volume {a.volume:0.##}" + (a.mute ? " (muted)" : ""));
                var played = r.GetComponent<Sounds>() ? r.GetComponents<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name + (s.mute ? " (muted)" : "")).ToList() : null;
                if (played?.Count > 0) o.WriteLine("sounds " + string.Join(", ", played));
            }
        }

        static void Ui(TextWriter o, WindowViewBase w, Transform t, string ind)
        {
            var go = t.gameObject;
            if (!go.activeSelf) return;
            string n = Clean(go.name);
            var f = go.GetComponent<InputField>();
            if (f) o.WriteLine($"{ind}input {n} {Q(f.text ?? "")}" + (f.interactable ? "" : " (disabled)"));
            var b = go.GetComponent<Button>();
            if (b) o.WriteLine($"{ind}button {n}" + (b.IsInteractable() && b.enabled ? "" : " (disabled)"));
            var tg = go.GetComponent<Toggle>();
            if (tg) o.WriteLine($"{ind}toggle {n} {(tg.isOn ? "on" : "off")}" + (tg.interactable ? "" : " (disabled)"));
            var tx = go.GetComponent<Text>();
            if (tx && tx.enabled && !string.IsNullOrEmpty(tx.text) && !f) o.WriteLine($"{ind}text {n} {Q(tx.text)}");
            var im = n == "background" ? go.GetComponent<Image>() : null; // a row's or day's background marks the own row / today
            if (im && im.sprite) o.WriteLine($"{ind}image {n} {Q(im.sprite.name)}");
            for (int i = 0; i < t.childCount; i++) Ui(o, w, t.GetChild(i), ind);
        }

        static void World(TextWriter o)
        {
            var cam = Scene.GameCamera;
            if (cam) o.WriteLine($"camera {V(cam.transform.position)} rotation {cam.transform.eulerAngles.z:0} size {cam.orthographicSize:0.##}");
            foreach (var r in Host.Roots)
                if (r.activeSelf && (!Scene.UI || r != Scene.UI.gameObject)) Obj(o, r.transform, cam);
        }

        static string Off(Camera cam, Vector3 p)
        {
            if (!cam) return "";
            var v = cam.WorldToViewportPoint(p);
            return v.x < 0 || v.x > 1 || v.y < 0 || v.y > 1 ? " off-screen" : "";
        }

        static void Obj(TextWriter o, Transform t, Camera cam)
        {
            var go = t.gameObject;
            var p = t.position;
            string at = V(p) + Off(cam, p), n = Clean(go.name);
            var ship = go.GetComponent<Ship>();
            if (ship)
            {
                var v = ship.GetVelocity();
                o.WriteLine($"ship {n} {at} {ship.ShipState} heading {t.eulerAngles.z:0} velocity {V(v)} " +
                            $"fuel {Scene.Get<int>(ship, "_fuel")}/{Scene.Get<int>(ship, "_fuelMax")} asteroid hits left {Scene.Get<int>(ship, "_asteroidsCountCurr")}");
            }
            var body = go.GetComponent<GalaxyBodyBase>();
            if (body)
            {
                string kind = body is GalaxyPlanet ? "planet" : body is GalaxyPulsar ? "pulsar" : "asteroid", g = "?", num = "";
                try { g = body.GravityRadius.ToString("0.##", CultureInfo.InvariantCulture); } catch (Exception) { }
                try { if (body.IsPlanet) num = " #" + Scene.Get<GalaxiesProperties.GalaxyBody>(body, "_bodyProperties").GetNumber; } catch (Exception) { }
                bool current = DefaultObject<Ship>.Value && DefaultObject<Ship>.Value.GetCurrentGalaxyBody() == body;
                bool gone = Scene.Get<bool>(body, "_isDeactivated");
                o.WriteLine($"{kind}{num} {n} {at} gravity radius {g}" + (current ? " (ship's)" : "") + (gone ? " (passed)" : ""));
            }
            if (go.GetComponent<Star>()) o.WriteLine($"star {n} {at}");
            if (go.GetComponent<Energy>()) o.WriteLine($"energy {at}");
            var item = go.GetComponent<ShipItem>();
            if (item) o.WriteLine($"ship item {Scene.Get<eShipName>(item, "_shipItem")} {at}");
            var boost = go.GetComponent<ViewBoosters>();
            if (boost) o.WriteLine($"booster {n} {at}");
            var bonus = go.GetComponent<BonusShip>();
            if (bonus) o.WriteLine($"bonus ship {at} {bonus.ShipState}");
            if (!body && go.tag == "Satellite") o.WriteLine($"satellite {at}");
            if (go.GetComponent<Pilot>()) o.WriteLine($"pilot {at}");
            if (n.StartsWith("Tutorial") || n.EndsWith("Ghost")) o.WriteLine($"hint {n} {at}");
            if (go.GetComponent<AsteroidField>())
            {
                o.WriteLine($"asteroid field {at} {go.GetComponentsInChildren<Asteroid>(false).Length} asteroids");
                return;
            }
            if (!body && go.GetComponent<Asteroid>()) o.WriteLine($"asteroid {n} {at}");
            for (int i = 0; i < t.childCount; i++)
                if (t.GetChild(i).gameObject.activeSelf) Obj(o, t.GetChild(i), cam);
        }
    }
}
