// Stand-in for the Unity player's host side (not Unity API): runs frames and the text commands that drive the game.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace UnityEngine;

/// <summary>
/// Each command line is parsed into actions queued for a later frame number, then frames are run,
/// and the input and pointer phases of each frame call the actions whose frame has come. Pointer
/// commands find a named active object, check CanvasGroup and Selectable state, then send events to
/// the handlers of the first object up the parent chain that has any. The screen command prints
/// what the active canvases show.
/// </summary>
public static class Host
{
    static readonly List<(int frame, Action act)> _input = new(), _pointer = new();
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    const int DragSteps = 30;
    const string Usage = "[host] commands: wait S | key K | hold K S | click|hover|unhover NAME | drag NAME DX DY | slider NAME V | mouse|mouseclick X Y | seed N | screen | where NAME | quit";

    // Runs commands until `quit`, Application.Quit() or the end of input (which quits too).
    public static void Run(TextReader commands)
    {
        while (!World.quit)
        {
            var line = commands.ReadLine();
            if (line == null) Application.Quit();
            else Execute(line);
        }
    }

    public static void RunFrames(int count)
    {
        CultureInfo.CurrentCulture = Inv;
        for (int i = 0; i < count && !World.quit; i++) World.Frame();
    }

    // For tests: destroys every object, drops pending loads, input, coroutines and waits; keeps the registered scene builders.
    public static void Reset()
    {
        World.Reset();
        _input.Clear();
        _pointer.Clear();
        Keyboard.current.Clear();
        Mouse.current.Clear();
        Cysharp.Threading.Tasks.UniTaskLoop.Reset();
        Random.InitState(0);
        (Cursor.visible, Cursor.lockState) = (true, CursorLockMode.None);
        PlayerPrefs.Forget();
    }

    // Marks go and its children as a prefab asset: out of the scene, never woken or updated, only copied by Instantiate.
    public static GameObject AsPrefab(GameObject go)
    {
        if (go.transform.parentT is not null) go.transform.SetParent(null, false);
        var was = World.LiveIn(go);
        go.asset = true;
        if (was != null) World.Deactivate(was);
        return go;
    }

    public static void Execute(string commandLine)
    {
        CultureInfo.CurrentCulture = Inv;
        if (World.pendingLoad != null) RunFrames(1);
        var line = StripComment(commandLine ?? "").Trim();
        if (line.Length == 0) return;
        var sp = line.IndexOfAny(new[] { ' ', '\t' });
        var cmd = (sp < 0 ? line : line.Substring(0, sp)).ToLowerInvariant();
        var rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
        int next = Time.frameCount + 1;
        float[] n;
        string name;
        InputSystem.Controls.KeyControl key;
        switch (cmd)
        {
            case "wait" when Args(rest, 1, out name, out n) && name == "":
                RunFrames((int)Math.Round(n[0] * 60));
                return;
            case "key" when (key = Keyboard.ByName(rest)) != null:
                At(_input, next, () => key.Set(true));
                At(_input, next + 1, () => key.Set(false));
                RunFrames(1);
                return;
            case "hold" when Args(rest, 1, out name, out n) && (key = Keyboard.ByName(name)) != null:
                int frames = Math.Max(1, (int)Math.Round(n[0] * 60));
                At(_input, next, () => key.Set(true));
                At(_input, next + frames, () => key.Set(false));
                RunFrames(frames);
                return;
            case "click" or "hover" or "unhover" when rest.Length > 0:
                At(_pointer, next, () => Pointer(cmd, rest));
                RunFrames(1);
                return;
            case "drag" when Args(rest, 2, out name, out n) && name != "":
                Drag(name, new Vector2(n[0], n[1]), next);
                RunFrames(DragSteps + 2);
                return;
            case "slider" when Args(rest, 1, out name, out n) && name != "":
                At(_pointer, next, () => SetSlider(name, n[0]));
                RunFrames(1);
                return;
            case "mouse" or "mouseclick" when Args(rest, 2, out name, out n) && name == "":
                At(_pointer, next, () =>
                {
                    var m = Mouse.current;
                    m.delta.v = new Vector2(n[0], n[1]) - m.position.v;
                    m.position.v = new Vector2(n[0], n[1]);
                    if (cmd == "mouseclick") m.leftButton.Set(true);
                });
                if (cmd == "mouseclick") At(_input, next + 1, () => Mouse.current.leftButton.Set(false));
                RunFrames(1);
                return;
            case "seed" when int.TryParse(rest, NumberStyles.Integer, Inv, out var seed):
                Random.InitState(seed);
                return;
            case "screen" when rest.Length == 0:
                PrintScreen();
                return;
            case "where" when rest.Length > 0 && Target(rest) is { } g:
                var clip = g.GetComponentInChildren<Animator>()?.Playing;
                Console.Out.WriteLine($"{rest}: position {g.transform.position} rotation {g.transform.eulerAngles}" + (clip == null ? "" : $" playing {clip}"));
                return;
            case "where":
                return;
            case "quit" when rest.Length == 0:
                Application.Quit();
                return;
            default:
                Console.Out.WriteLine(Usage);
                return;
        }
    }

    // ── the frame phases fed by the commands ──
    internal static void InputPhase()
    {
        Mouse.current.delta.v = Vector2.zero;
        Due(_input);
    }

    internal static void PointerPhase() => Due(_pointer);

    static void Due(List<(int frame, Action act)> list)
    {
        var due = list.Where(x => x.frame <= Time.frameCount).ToList();
        list.RemoveAll(x => x.frame <= Time.frameCount);
        foreach (var d in due) World.Guard(d.act);
    }

    static void At(List<(int, Action)> list, int frame, Action a) => list.Add((frame, a));

    // ── pointer events, as the EventSystem would send them ──
    static void Pointer(string cmd, string name)
    {
        var g = Target(name);
        if (g == null) return;
        var e = Event(g);
        if (cmd != "click")
        {
            if (Blocked(g, false)) { Say($"'{name}' is blocked"); return; }
            // Hover and unhover go to the handlers on the object and every parent, with no record
            // of what the pointer was over; Unity's input module sends enter and exit only to
            // objects it newly enters or leaves.
            for (var t = g.transform; t is not null; t = t.parentT)
                foreach (var h in Handlers<IEventSystemHandler>(t.go))
                    World.Guard(() => { if (cmd == "hover") (h as IPointerEnterHandler)?.OnPointerEnter(e); else (h as IPointerExitHandler)?.OnPointerExit(e); });
            return;
        }
        // A click on a blocked object reaches no handler at all; in Unity the click is still
        // delivered and a non-interactable Button ignores it itself.
        if (Blocked(g, true)) { Say($"'{name}' is blocked (not interactable)"); return; }
        Bubble<IPointerDownHandler>(g, h => h.OnPointerDown(e));
        Bubble<IPointerUpHandler>(g, h => h.OnPointerUp(e));
        if (!Bubble<IPointerClickHandler>(g, h => h.OnPointerClick(e))) Say($"'{name}' has nothing that takes a click");
    }

    /// <summary>
    /// Only pointer down, thirty drag steps and pointer up are sent; Unity's EventSystem also sends
    /// initialize-potential-drag, begin-drag and end-drag events, and these stubs define no
    /// handlers for them.
    /// </summary>
    static void Drag(string name, Vector2 by, int f)
    {
        GameObject g = null;
        PointerEventData e = null;
        At(_pointer, f, () =>
        {
            g = Target(name);
            if (g != null && Blocked(g, false)) { Say($"'{name}' is blocked"); g = null; }
            if (g == null) return;
            e = Event(g);
            Bubble<IPointerDownHandler>(g, h => h.OnPointerDown(e));
        });
        for (int i = 1; i <= DragSteps; i++)
        {
            int k = i;
            At(_pointer, f + k, () =>
            {
                if (g == null) return;
                e.delta = by / DragSteps;
                e.position += e.delta;
                Bubble<IDragHandler>(g, h => h.OnDrag(e));
            });
        }
        At(_pointer, f + DragSteps + 1, () =>
        {
            if (g == null) return;
            e.delta = Vector2.zero;
            Bubble<IPointerUpHandler>(g, h => h.OnPointerUp(e));
        });
    }

    static void SetSlider(string name, float v)
    {
        var g = Target(name);
        if (g == null) return;
        var s = g.GetComponent<Slider>();
        if (s == null) Say($"'{name}' has no Slider");
        else if (Blocked(g, true)) Say($"'{name}' is blocked (not interactable)");
        else World.Guard(() => s.value = v);
    }

    // The pointer stands at the object's x, y (screen pixels on an overlay canvas).
    static PointerEventData Event(GameObject g) => new(EventSystem.current) { position = g.transform.position };

    // Blocked: a CanvasGroup above (or on) it with blocksRaycasts off, or for a click: interactable off there or on its Selectable.
    static bool Blocked(GameObject g, bool click) =>
        g.GetComponentsInParent<CanvasGroup>(true).Any(c => c.enabled && (!c.blocksRaycasts || click && !c.interactable))
        || click && g.comps.OfType<Selectable>().Any(s => !s.enabled || !s.interactable);

    static List<T> Handlers<T>(GameObject g) => g.comps.OfType<T>().Where(h => h is not Behaviour b || b.isActiveAndEnabled).ToList();

    static bool Bubble<T>(GameObject g, Action<T> a)
    {
        for (var t = g.transform; t is not null; t = t.parentT)
        {
            var hs = Handlers<T>(t.go);
            if (hs.Count == 0) continue;
            foreach (var h in hs) World.Guard(() => a(h));
            return true;
        }
        return false;
    }

    // ── names: NAME, or NAME#k for the k-th active object of that name in hierarchy order ──
    static GameObject Target(string name)
    {
        var active = World.Ordered().Where(g => g.activeInHierarchy).ToList();
        var g = active.FirstOrDefault(x => x.name == name);
        int h = name.LastIndexOf('#');
        if (g == null && h > 0 && int.TryParse(name.Substring(h + 1), NumberStyles.Integer, Inv, out var k))
            g = active.Where(x => x.name == name.Substring(0, h)).Skip(k - 1).FirstOrDefault();
        if (g == null) Say(World.Ordered().Any(x => x.name == name) ? $"'{name}' is not active" : $"no object named '{name}'");
        return g;
    }

    static string Label(GameObject g, List<GameObject> active)
    {
        int i = active.Where(x => x.name == g.name).ToList().IndexOf(g);
        return i <= 0 ? g.name : $"{g.name}#{i + 1}";
    }

    // ── screen: per active canvas, its active objects with text, slider, selectable or canvas group ──
    static void PrintScreen()
    {
        var active = World.Ordered().Where(g => g.activeInHierarchy).ToList();
        var sb = new StringBuilder();
        foreach (var root in active)
        {
            var canvas = root.GetComponent<Canvas>();
            if (canvas == null || !canvas.enabled || root.transform.parentT?.go.GetComponentsInParent<Canvas>().Any(c => c.enabled) == true) continue;
            sb.Append("Canvas ").Append(Label(root, active)).AppendLine(canvas.renderMode == RenderMode.WorldSpace ? " (world)" : "");
            // what a CanvasGroup with alpha 0 holds is not seen
            foreach (var g in World.Subtree(root).Where(x => x.activeInHierarchy && x.transform.parentT?.go.GetComponentsInParent<CanvasGroup>().Any(c => c.enabled && c.alpha <= 0f) != true))
                if (Describe(g) is { } d) sb.Append("  ").Append(Label(g, active)).Append(": ").AppendLine(d);
        }
        sb.Append("Cursor: visible=").Append(Cursor.visible ? "true" : "false").Append(" lock=").AppendLine(Cursor.lockState.ToString());
        Console.Out.WriteLine(sb.Append("Scene: ").Append(World.activeScene));
    }

    static string Describe(GameObject g)
    {
        var parts = new List<string>();
        foreach (var c in g.comps.OfType<Behaviour>().Where(b => b.enabled))
            switch (c)
            {
                case TMP_Text t: parts.Add(Quote(t.text)); break;
                case Text t: parts.Add(Quote(t.text)); break;
                case Slider s: parts.Add($"slider {F(s.value)}/{F(s.maxValue)} interactable={B(s.IsInteractable())}"); break;
                case Selectable s: parts.Add($"{(s is Button ? "button" : "selectable")} interactable={B(s.IsInteractable())}"); break;
                case CanvasGroup cg: parts.Add($"alpha={F(cg.alpha)}" + (cg.interactable ? "" : " interactable=false") + (cg.blocksRaycasts ? "" : " blocksRaycasts=false")); break;
            }
        return parts.Count == 0 ? null : string.Join(" ", parts);
    }

    static string Quote(string s) => "\"" + s.Replace("\r", "").Replace("\n", "\\n") + "\"";
    static string F(float v) => v.ToString("0.###", Inv);
    static string B(bool v) => v ? "true" : "false";
    static void Say(string s) => Console.Out.WriteLine("[host] " + s);

    // ── parsing (# starts a comment at the line start or after a space, so NAME#2 stays a name) ──
    static string StripComment(string s)
    {
        for (int i = 0; i < s.Length; i++)
            if (s[i] == '#' && (i == 0 || char.IsWhiteSpace(s[i - 1]))) return s.Substring(0, i);
        return s;
    }

    // The last `count` words as numbers; name is what comes before them.
    static bool Args(string s, int count, out string name, out float[] n)
    {
        var w = s.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        name = string.Join(" ", w.Take(Math.Max(0, w.Length - count)));
        n = w.Skip(w.Length - count).Select(x => float.TryParse(x, NumberStyles.Float, Inv, out var f) ? f : float.NaN).ToArray();
        return w.Length >= count && !n.Any(float.IsNaN);
    }
}
