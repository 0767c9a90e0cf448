// Stand-in for Unity's player loop: object registry, messages, activation, coroutines, destruction, scene loading and the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine;

internal static class World
{
    internal static readonly List<GameObject> objects = new();
    internal static readonly List<Behaviour> behaviours = new();
    internal static readonly List<Coroutine> routines = new();
    static readonly List<Component> wakeQueue = new();
    static readonly List<Behaviour> startQueue = new();
    static readonly List<(Object o, float at)> doomed = new();
    static readonly HashSet<(Collider, Collider)> overlaps = new();
    internal static int building;
    internal static bool quit;
    internal static string pendingLoad, activeScene = "";

    // ── messages: any visibility, the most derived declaration wins ──
    static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new();
    internal static MethodInfo Find(Type t, string name, int argc)
    {
        if (_methods.TryGetValue((t, name, argc), out var m)) return m;
        for (var x = t; x != null && m == null; x = x.BaseType)
            m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .FirstOrDefault(i => i.Name == name && !i.IsGenericMethodDefinition && i.GetParameters().Length == argc);
        return _methods[(t, name, argc)] = m;
    }

    internal static void Call(object target, MethodInfo m, object arg = null)
    {
        try
        {
            m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
        }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        catch (Exception e) { Debug.LogException(e); }
    }

    internal static void Msg(object target, string name) { if (Find(target.GetType(), name, 0) is { } m) Call(target, m); }
    internal static void Guard(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

    // Calls `name` on every MonoBehaviour of an active object; arg picks the argument from the parameter type.
    static bool Deliver(GameObject g, string name, int argc, Func<Type, object> arg)
    {
        bool any = false;
        if (Live(g))
            foreach (var c in g.comps.ToArray())
                if (c is MonoBehaviour && Find(c.GetType(), name, argc) is { } m)
                {
                    any = true;
                    var t = m.GetParameters().FirstOrDefault()?.ParameterType;
                    Call(c, m, t == null ? null : arg(t));
                }
        return any;
    }

    internal static void AnimEvent(GameObject g, AnimationEvent e, AnimationClip clip)
    {
        // Only receivers without parameters are looked up here. Unity also calls an animation
        // event function that takes one float, int, string, Object or AnimationEvent parameter.
        if (!Deliver(g, e.functionName, 0, null))
            Debug.LogError($"'{g.name}' AnimationEvent '{e.functionName}' on animation '{clip.name}' has no receiver! Are you missing a component?");
    }

    // ── hierarchy ──
    internal static IEnumerable<GameObject> Subtree(GameObject g) => new[] { g }.Concat(g.transform.kids.ToArray().SelectMany(k => Subtree(k.go)));
    internal static List<GameObject> Ordered() => objects.Where(g => g.transform.parentT is null && !g.asset).SelectMany(Subtree).ToList();
    internal static bool Live(GameObject g) => g is not null && !g.destroyed && g.activeInHierarchy && !g.IsAsset;
    internal static List<GameObject> LiveIn(GameObject g) => Live(g) ? Subtree(g).Where(Live).ToList() : null;
    internal static IEnumerable<T> FindAll<T>(bool inactive) where T : Object =>
        Ordered().Where(g => inactive || g.activeInHierarchy).SelectMany(g => typeof(T) == typeof(GameObject) ? new Object[] { g } : (IEnumerable<Object>)g.comps).OfType<T>();

    // ── components and activation (Awake, OnEnable, then Start queued for the next Start phase) ──
    internal static Component Add(GameObject g, Type t)
    {
        if (t == typeof(Transform) || t == typeof(RectTransform) && g.transform is RectTransform) return g.transform;
        if (t == typeof(RectTransform)) return ToRect(g);
        if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract) { Debug.LogError($"AddComponent: '{t.Name}' is not a component type that can be added"); return null; }
        foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
            foreach (var q in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                if (q != null && !q.IsAbstract && g.GetComponent(q) == null) Add(g, q);
        Component c;
        try { c = (Component)Activator.CreateInstance(t, true); }
        catch (TargetInvocationException e) when (e.InnerException != null) { throw e.InnerException; }
        c.go = g;
        g.comps.Add(c);
        Added(c);
        return c;
    }

    static void Added(Component c)
    {
        if (c is Behaviour b) behaviours.Add(b);
        if (building > 0) { c.inQueue = true; wakeQueue.Add(c); }
        else Wake(c);
    }

    static RectTransform ToRect(GameObject g)
    {
        var o = g.transform;
        var r = new RectTransform { go = g, parentT = o.parentT, localPosition = o.localPosition, localRotation = o.localRotation, localScale = o.localScale };
        r.kids.AddRange(o.kids);
        foreach (var k in r.kids) k.parentT = r;
        if (o.parentT is not null) o.parentT.kids[o.parentT.kids.IndexOf(o)] = r;
        g.comps[0] = r;
        o.destroyed = true;
        return r;
    }

    static void Wake(Component c)
    {
        if (c.destroyed || c.inQueue || !Live(c.go)) return;
        if (!c.awoken) { c.awoken = true; Msg(c, "Awake"); }
        if (c is not Behaviour b || b.destroyed || !Live(b.go)) return;
        if (b.enabled && !b.enableCalled) { b.enableCalled = true; Msg(b, "OnEnable"); }
        if (!b.started && !b.queued) { b.queued = true; startQueue.Add(b); }
    }

    static void Activate(GameObject root) { foreach (var g in Subtree(root).ToList()) foreach (var c in g.comps.ToArray()) Wake(c); }

    static void Disable(Behaviour b) { if (b.enableCalled) { b.enableCalled = false; Msg(b, "OnDisable"); } }

    internal static void Deactivate(List<GameObject> gs)
    {
        foreach (var g in gs)
        {
            foreach (var b in g.comps.OfType<Behaviour>().ToArray()) Disable(b);
            foreach (var r in routines) if (ReferenceEquals(r.owner.go, g)) r.done = true;
        }
    }

    internal static void SetActive(GameObject g, bool v)
    {
        if (g.active == v) return;
        var was = LiveIn(g);
        g.active = v;
        if (v) Activate(g);
        else if (was != null) Deactivate(was);
    }

    internal static void SetEnabled(Behaviour b, bool v)
    {
        if (b.enabled == v) return;
        b.RawEnabled(v);
        if (!b.awoken || b.inQueue || !Live(b.go)) return;
        if (v) Wake(b); else Disable(b);
    }

    internal static void SetParent(Transform t, Transform p, bool stays)
    {
        if (ReferenceEquals(t.parentT, p)) return;
        if (p is not null && p.IsChildOf(t)) { Debug.LogError("SetParent: the new parent is a child of the transform"); return; }
        var was = LiveIn(t.go);
        Vector3 wp = t.position, ws = t.lossyScale;
        Quaternion wr = t.rotation;
        t.parentT?.kids.Remove(t);
        t.parentT = p;
        p?.kids.Add(t);
        if (stays)
        {
            var ps = p is null ? Vector3.one : p.lossyScale;
            t.SetPositionAndRotation(wp, wr);
            t.localScale = new Vector3(Transform.Div(ws.x, ps.x), Transform.Div(ws.y, ps.y), Transform.Div(ws.z, ps.z));
        }
        if (!Live(t.go)) { if (was != null) Deactivate(was); }
        else if (was == null) Activate(t.go);
    }

    // ── destruction: Destroy waits for the end of the frame; OnDisable, then OnDestroy for woken components ──
    internal static void Destroy(Object o, float t) { if (Object.Alive(o)) doomed.Add((o, Time.time + t)); }

    internal static void DestroyNow(Object o)
    {
        if (!Object.Alive(o) || o.dying || o is Transform) return;
        o.dying = true;
        var g = o as GameObject;
        var all = g is null ? new List<GameObject>() : Subtree(g).ToList();
        var comps = g is null ? new List<Component>() : all.SelectMany(x => x.comps).ToList();
        if (o is Component single) comps.Add(single);
        foreach (var b in comps.OfType<Behaviour>()) Disable(b);
        foreach (var c in comps) if (c.awoken && !c.destroyed) Msg(c, "OnDestroy");
        if (g is not null) g.transform.parentT?.kids.Remove(g.transform);
        if (o is Component one) one.go.comps.Remove(one);
        foreach (var x in all) { x.destroyed = true; objects.Remove(x); }
        foreach (var c in comps)
        {
            c.destroyed = true;
            if (c is Behaviour b) behaviours.Remove(b);
            foreach (var r in routines) if (ReferenceEquals(r.owner, c)) r.done = true;
        }
        o.destroyed = true;
    }

    static void FlushDoomed()
    {
        bool Due((Object o, float at) d) => Time.time >= d.at - 1e-4f;
        var due = doomed.Where(Due).ToList();
        doomed.RemoveAll(Due);
        foreach (var d in due) DestroyNow(d.o);
    }

    // ── Instantiate: fresh components, then their serialized fields copied with references re-pointed into the clone ──
    internal static Object Clone(Object orig, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
    {
        if (!Object.Alive(orig)) throw new ArgumentException("The Object you want to instantiate is null.");
        if (orig is Material mat) return new Material(mat) { name = mat.name + "(Clone)" };
        var src = orig as GameObject ?? (orig as Component)?.go;
        if (src is null)
        {
            var n = (Object)Activator.CreateInstance(orig.GetType(), true);
            Ser.Copy(orig, n, null);
            n.name = orig.name + "(Clone)";
            return n;
        }
        var map = new Dictionary<Object, Object>();
        int q0 = wakeQueue.Count;
        GameObject root;
        building++;
        try
        {
            root = CloneGo(src, map);
            foreach (var (a, b) in map.ToList())
                if (a is Component)
                {
                    Ser.Copy(a, b, map);
                    if (a is Behaviour x) ((Behaviour)b).RawEnabled(x.enabled);
                }
            root._name = src.name + "(Clone)";
            if (parent is not null) SetParent(root.transform, parent, worldStays);
            if (pos.HasValue) root.transform.SetPositionAndRotation(pos.Value, rot.Value);
        }
        finally { building--; }
        if (building == 0)
        {
            foreach (var c in wakeQueue.Skip(q0)) c.inQueue = false;
            wakeQueue.RemoveRange(q0, wakeQueue.Count - q0);
            Activate(root);
        }
        return orig is GameObject ? root : map[orig];
    }

    static GameObject CloneGo(GameObject s, Dictionary<Object, Object> map)
    {
        var g = new GameObject(s.name, s.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes) { tag = s.tag, layer = s.layer, active = s.active };
        map[s] = g;
        map[s.transform] = g.transform;
        foreach (var c in s.comps.Skip(1))
        {
            var n = (Component)Activator.CreateInstance(c.GetType(), true);
            n.go = g;
            g.comps.Add(n);
            Added(n);
            map[c] = n;
        }
        foreach (var k in s.transform.kids)
        {
            var kt = CloneGo(k.go, map).transform;
            kt.parentT = g.transform;
            g.transform.kids.Add(kt);
        }
        return g;
    }

    // ── coroutines: null / WaitForSeconds / WaitForEndOfFrame / a Coroutine / a nested IEnumerator ──
    internal static Coroutine StartCo(MonoBehaviour owner, IEnumerator e)
    {
        if (e == null) throw new NullReferenceException("routine is null");
        if (!Live(owner.go)) { Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!"); return null; }
        var co = new Coroutine { owner = owner };
        co.stack.Push(e);
        routines.Add(co);
        Step(co);
        return co;
    }

    static void Step(Coroutine co)
    {
        co.eof = false;
        co.after = null;
        co.until = float.NegativeInfinity;
        if (co.owner.destroyed || !Live(co.owner.go)) { co.done = true; return; }
        while (true)
        {
            var e = co.stack.Peek();
            bool more;
            try { more = e.MoveNext(); }
            catch (Exception ex) { Debug.LogException(ex); co.done = true; return; }
            if (co.done) return;
            if (!more)
            {
                co.stack.Pop();
                if (co.stack.Count == 0) { co.done = true; return; }
                continue;
            }
            co.frame = Time.frameCount;
            switch (e.Current)
            {
                case WaitForSeconds w: co.until = Time.time + w.seconds; return;
                case WaitForEndOfFrame: co.eof = true; return;
                case Coroutine c when c.done: continue;
                case Coroutine c: co.after = c; return;
                case IEnumerator n: co.stack.Push(n); continue;
                // Any other yielded value, null included, resumes on the next frame. In Unity, an
                // AsyncOperation keeps the coroutine waiting until the operation is done, and
                // WaitForFixedUpdate waits for the next physics step.
                default: return;
            }
        }
    }

    static void RunRoutines(bool eof)
    {
        foreach (var co in routines.ToArray())
            if (!co.done && co.eof == eof && (eof || (co.after != null ? co.after.done : co.frame < Time.frameCount && Time.time >= co.until - 1e-4f)))
                Step(co);
        routines.RemoveAll(c => c.done);
    }

    // ── the frame ──
    internal static void Frame()
    {
        FlushLoad();
        Time.frame++;
        Host.InputPhase();
        Starts();   // also before the pointer events: in Unity the EventSystem runs in Update, after Start
        Host.PointerPhase();
        Starts();
        // Update is the only per-frame message this frame sends. The FixedUpdate and LateUpdate
        // messages that Unity's player loop also sends are not called by this frame.
        Updates("Update", false);
        Guard(Cysharp.Threading.Tasks.UniTaskLoop.RunFrame);
        RunRoutines(false);
        Updates("Update", true);
        Triggers();
        LayoutGroup.LayoutAll();
        RunRoutines(true);
        FlushDoomed();
        FlushLoad();
    }

    static void Starts()
    {
        for (bool any = true; any && startQueue.Count > 0;)
        {
            var list = startQueue.ToArray();
            startQueue.Clear();
            any = false;
            foreach (var b in list)
                if (b.destroyed) b.queued = false;
                else if (!b.enabled || !b.enableCalled) startQueue.Add(b);
                else { b.queued = false; b.started = any = true; Msg(b, "Start"); }
        }
    }

    // Stand-in components (Animator, PlayableDirector) declare their Update in this assembly: they run after the coroutines.
    static void Updates(string name, bool engine)
    {
        foreach (var b in behaviours.ToArray())
            if (b.started && b.enableCalled && b.enabled && !b.destroyed && Find(b.GetType(), name, 0) is { } m && (m.DeclaringType.Assembly == typeof(World).Assembly) == engine)
                Call(b, m);
    }

    // OnTriggerEnter when a CharacterController's bounds start to overlap an enabled trigger's, sent to both objects.
    static bool On(Collider c) => Object.Alive(c) && c.enabled && Live(c.go);
    /// <summary>
    /// Unlike Unity, no OnTriggerStay or OnTriggerExit is sent, and Rigidbody colliders do not set
    /// off triggers here. A pair that stops overlapping is only dropped from the set, so it can
    /// enter again later.
    /// </summary>
    static void Triggers()
    {
        var cols = Ordered().Where(g => g.activeInHierarchy).SelectMany(g => g.comps.OfType<Collider>()).Where(c => c.enabled).ToList();
        overlaps.RemoveWhere(p => !On(p.Item1) || !On(p.Item2));
        foreach (var cc in cols.OfType<CharacterController>())
            foreach (var tr in cols.Where(c => c.isTrigger && c is not CharacterController && !ReferenceEquals(c.go, cc.go)))
            {
                if (!On(cc) || !On(tr)) continue;
                if (!cc.bounds.Intersects(tr.bounds)) { overlaps.Remove((cc, tr)); continue; }
                if (!overlaps.Add((cc, tr))) continue;
                Deliver(tr.go, "OnTriggerEnter", 1, _ => cc);
                Deliver(cc.go, "OnTriggerEnter", 1, _ => tr);
            }
    }

    // ── scenes: loading destroys what DontDestroyOnLoad did not keep, then runs the builder; waking waits until it returns ──
    internal static void FlushLoad()
    {
        if (pendingLoad == null) return;
        var name = pendingLoad;
        pendingLoad = null;
        foreach (var g in objects.Where(g => g.transform.parentT is null && !g.keep && !g.asset).ToList()) DestroyNow(g);
        activeScene = name;
        building++;
        try { SceneManager.builders[name](); }
        catch (Exception e) { Debug.LogException(e); }
        finally { building--; }
        var q = wakeQueue.ToList();
        wakeQueue.Clear();
        foreach (var c in q) c.inQueue = false;
        // Scope components get Awake and OnEnable before the rest of the loaded scene, whatever
        // order they were added in. Unity orders these calls by script execution order instead.
        foreach (var c in q.Where(c => c is VContainer.Unity.LifetimeScope).Concat(q.Where(c => c is not VContainer.Unity.LifetimeScope))) Wake(c);
        FlushDoomed();
    }

    internal static void Quit()
    {
        if (quit) return;
        quit = true;
        foreach (var b in behaviours.ToArray()) if (b.awoken && !b.destroyed && !b.go.IsAsset) Msg(b, "OnApplicationQuit");
        PlayerPrefs.Save();
    }

    internal static void Reset()
    {
        foreach (var g in objects.Where(g => g.transform.parentT is null).ToList()) DestroyNow(g);
        objects.Clear(); behaviours.Clear(); routines.Clear(); wakeQueue.Clear(); startQueue.Clear(); doomed.Clear(); overlaps.Clear();
        building = 0;
        quit = false;
        pendingLoad = null;
        activeScene = "";
    }
}
