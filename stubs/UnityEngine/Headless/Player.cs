// Stand-in for the Unity player's window and input: a text console that runs frames and drives the UI by hierarchy paths.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine.Headless
{
    public static class Player
    {
        const float FrameTime = 1f / 30;
        static TextWriter s_Output = Console.Out;
        static StringBuilder s_Capture;

        public static bool Quit { get { return Engine.quit; } }

        public static void RegisterScene(string name, Action build) { SceneManager.builders[name] = build; }

        internal static void Print(string text) { Write(text + "\n"); }

        static void Write(string text)
        {
            s_Output.Write(text);
            s_Output.Flush();
            s_Capture?.Append(text);
        }

        // Reads one command a line until the input ends or the game quits.
        public static void Run(TextReader input, TextWriter output)
        {
            s_Output = output;
            Settle();
            string line;
            while (!Engine.quit && (line = input.ReadLine()) != null)
            {
                if (line.Trim().Length > 0) Print("> " + line);
                Execute(line);
            }
        }

        // Runs one command; returns what it printed (also written to the output).
        public static string Execute(string commandLine)
        {
            var sb = s_Capture = new StringBuilder();
            try { Do(commandLine.Trim()); }
            catch (Exception e) { Engine.ReportException(e); }
            finally { s_Capture = null; }
            return sb.ToString();
        }

        static void Do(string line)
        {
            if (line.Length == 0 || line[0] == '#') return;
            int sp = line.IndexOf(' ');
            string cmd = sp < 0 ? line : line.Substring(0, sp), rest = sp < 0 ? "" : line.Substring(sp + 1);
            GameObject go;
            string[] a = rest.Trim().Split(' ');
            switch (cmd)
            {
                case "click":
                    if ((go = Target(rest.Trim())) == null) return;
                    Input.downFrame = Engine.frameCount;
                    foreach (var c in go.m_Components.ToArray())
                    {
                        if (c is Button b) b.onClick.Invoke();
                        else if (c is Toggle t) t.isOn = !t.isOn;
                        else if (c is IPointerClickHandler h) h.OnPointerClick(new PointerEventData { position = Input.mousePosition });
                    }
                    break;
                case "type":
                    int p = rest.IndexOf(' ');
                    string path = p < 0 ? rest : rest.Substring(0, p), text = p < 0 ? "" : rest.Substring(p + 1);
                    if ((go = Target(path)) == null) return;
                    var f = go.GetComponent<InputField>();
                    if (f == null) { Print("refused: " + path + ": no InputField"); return; }
                    f.text = text;
                    f.onEndEdit.Invoke(text);
                    break;
                case "slide":
                    path = string.Join(" ", a, 0, a.Length - 1);
                    if ((go = Target(path)) == null) return;
                    var s = go.GetComponent<Slider>();
                    if (s == null) { Print("refused: " + path + ": no Slider"); return; }
                    s.value = float.Parse(a[a.Length - 1], CultureInfo.InvariantCulture);
                    break;
                case "drag":
                    if (a.Length < 3 || (go = Target(string.Join(" ", a, 0, a.Length - 2))) == null) return;
                    var e = new PointerEventData { position = Input.mousePosition, delta = new Vector2(float.Parse(a[a.Length - 2], CultureInfo.InvariantCulture), float.Parse(a[a.Length - 1], CultureInfo.InvariantCulture)) };
                    foreach (var h in go.GetComponents<IDragHandler>()) h.OnDrag(e);
                    foreach (var h in go.GetComponents<IEndDragHandler>()) h.OnEndDrag(e);
                    break;
                case "key":
                    if (!Enum.TryParse(rest.Trim(), true, out KeyCode k)) { Print("unknown key: " + rest); return; }
                    Input.key = k;
                    Input.keyFrame = Engine.frameCount;
                    break;
                case "wait":
                    RunFrames(float.Parse(rest, CultureInfo.InvariantCulture));
                    return;
                case "screen":
                    Write(Screen());
                    return;
                case "quit":
                    Engine.quit = true;
                    return;
                default:
                    Print("unknown command: " + line);
                    return;
            }
            Settle();
        }

        // The object whose hierarchy path ends with PATH (first in hierarchy order), or null after printing why not.
        // PATH#N takes the N-th active match instead.
        static GameObject Target(string path)
        {
            int hash = path.LastIndexOf('#'), nth = 1;
            if (hash > 0 && int.TryParse(path.Substring(hash + 1), out nth)) path = path.Substring(0, hash);
            var segs = path.Split('/');
            GameObject inactive = null;
            foreach (var t in Engine.Hierarchy(false))
            {
                if (!Matches(t, segs)) continue;
                var g = t.gameObject;
                if (!g.activeInHierarchy) { inactive = inactive ?? g; continue; }
                if (--nth > 0) continue;
                var sel = g.GetComponent<Selectable>();
                if (sel != null && !sel.interactable) { Print("refused: " + path + ": not interactable"); return null; }
                // The click is refused if a CanvasGroup on the target or any ancestor has
                // blocksRaycasts or interactable off, or has alpha at 0. In Unity an alpha of 0
                // alone does not stop input.
                for (var x = t; x != null; x = x.parent)
                    foreach (var cg in x.GetComponents<CanvasGroup>())
                        if (!cg.blocksRaycasts || !cg.interactable || cg.alpha == 0)
                        {
                            Print("refused: " + path + ": blocked by CanvasGroup on " + PathOf(x));
                            return null;
                        }
                return g;
            }
            Print(inactive != null ? "refused: " + path + ": inactive" : "not found: " + path);
            return null;
        }

        static bool Matches(Transform t, string[] segs)
        {
            for (int i = segs.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || (t.name != segs[i] && t.name != segs[i] + "(Clone)")) return false;
            return true;
        }

        static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

        // The active scene, one line per visible UI element, indented by depth.
        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (var t in Engine.Hierarchy(true))
            {
                if (Hidden(t)) continue;
                var kinds = new List<string>();
                var d = new StringBuilder();
                foreach (var c in t.gameObject.m_Components)
                {
                    if (c is Behaviour bh && !bh.enabled) continue;
                    switch (c)
                    {
                        case Text x: kinds.Add("Text"); d.Append(" \"" + Esc(x.text) + "\""); break;
                        case InputField x: kinds.Add("InputField"); d.Append(" input=\"" + Esc(x.text) + "\""); break;
                        case Button _: kinds.Add("Button"); break;
                        case Toggle x: kinds.Add("Toggle"); d.Append(" isOn=" + x.isOn); break;
                        case Slider x: kinds.Add("Slider"); d.Append(" value=" + x.value.ToString(CultureInfo.InvariantCulture)); break;
                        case Image x when x.sprite != null: kinds.Add("Image"); d.Append(" sprite=" + x.sprite.name); break;
                        case RawImage x when x.texture != null: kinds.Add("RawImage"); d.Append(" texture=" + x.texture.name); break;
                    }
                    if (c is Selectable s && !s.interactable) d.Append(" interactable=false");
                }
                if (kinds.Count == 0) continue;
                int depth = 0;
                for (var x = t.parent; x != null; x = x.parent) depth++;
                sb.Append(new string(' ', 2 * depth)).Append(PathOf(t)).Append(" [").Append(string.Join(",", kinds)).Append(']').Append(d).Append('\n');
            }
            return sb.ToString();
        }

        // Under a CanvasGroup faded out to nothing: not on the screen.
        static bool Hidden(Transform t)
        {
            for (; t != null; t = t.parent)
                foreach (var cg in t.GetComponents<CanvasGroup>())
                    if (cg.alpha == 0) return true;
            return false;
        }

        static string Esc(string s) { return (s ?? "").Replace("\r", "").Replace("\n", "\\n"); }

        static void Frame()
        {
            float start = Engine.Now;
            Engine.Frame();
            int rest = (int)((FrameTime - (Engine.Now - start)) * 1000);
            if (rest > 0) Thread.Sleep(rest);
        }

        public static void RunFrames(float seconds)
        {
            float end = Engine.Now + seconds;
            do Frame(); while (Engine.Now < end && !Engine.quit);
        }

        // Frames until a second and a half passes with no web request in flight (at most a minute), so the boxes the game shows one second late are up.
        public static void Settle()
        {
            float quiet = Engine.Now, limit = quiet + 60;
            while (!Engine.quit && Engine.Now < limit)
            {
                Frame();
                if (Engine.RequestsInFlight > 0) quiet = Engine.Now;
                else if (Engine.Now - quiet >= 1.5f) break;
            }
        }

        // Destroys every scene object and forgets pending coroutines, scheduled actions, input and the quit flag.
        public static void Reset() { Engine.Clear(); }
    }
}
