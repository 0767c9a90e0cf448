// Stand-in for Unity's GameObject, Component, Behaviour, MonoBehaviour, Transform, RectTransform and the coroutine yield types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

/// <summary>
/// Objects, components and transforms are plain in-memory objects: lookups walk each object's
/// component list and the parent links directly, while adding components, activation, enabling,
/// parenting and coroutines go through World, which also holds every object.
/// </summary>
public sealed class GameObject : Object
{
    internal readonly List<Component> comps = new();
    internal bool active = true, asset, keep;

    public GameObject() : this("New Game Object") { }
    public GameObject(string name, params Type[] components)
    {
        _name = name ?? "";
        var t = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
        t.go = this;
        comps.Add(t);
        World.objects.Add(this);
        foreach (var c in components) AddComponent(c);
    }

    /// <summary>
    /// Any string is accepted as a tag here, while Unity throws when the tag is not defined in the
    /// project's tag list.
    /// </summary>
    public string tag { get; set; } = "Untagged";
    public int layer { get; set; }
    public Transform transform => (Transform)comps[0];
    public GameObject gameObject => this;
    public bool activeSelf => active;
    public bool activeInHierarchy => active && (transform.parentT is null || transform.parentT.go.activeInHierarchy);
    internal bool IsAsset => transform.root.go.asset;

    public void SetActive(bool value) => World.SetActive(this, value);
    public T AddComponent<T>() where T : Component => (T)World.Add(this, typeof(T));
    public Component AddComponent(Type componentType) => World.Add(this, componentType);
    public T GetComponent<T>() { foreach (var c in comps) if (c is T t) return t; return default; }
    public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);
    public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
    public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
        World.Subtree(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.comps.OfType<T>()).ToArray();
    public T GetComponentInParent<T>(bool includeInactive = false) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
    public T[] GetComponentsInParent<T>(bool includeInactive = false)
    {
        var r = new List<T>();
        for (var t = transform; t is not null; t = t.parentT)
            if (includeInactive || t.go.activeInHierarchy) r.AddRange(t.go.comps.OfType<T>());
        return r.ToArray();
    }
    /// <summary>
    /// Only an exact name matches; Unity's Find also accepts a slash-separated path through the
    /// hierarchy.
    /// </summary>
    public static GameObject Find(string name) => World.Ordered().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
}

public class Component : Object
{
    internal GameObject go;
    internal bool awoken, inQueue;
    public GameObject gameObject => go;
    public Transform transform => go?.transform;
    public string tag { get => go.tag; set => go.tag = value; }
    public T GetComponent<T>() => go.GetComponent<T>();
    public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
    public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
    public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);
    public T[] GetComponentsInParent<T>(bool includeInactive = false) => go.GetComponentsInParent<T>(includeInactive);
}

public class Behaviour : Component
{
    bool _enabled = true;
    internal bool enableCalled, started, queued;
    public bool enabled { get => _enabled; set => World.SetEnabled(this, value); }
    internal void RawEnabled(bool v) => _enabled = v;
    public bool isActiveAndEnabled => _enabled && enableCalled;
}

public class MonoBehaviour : Behaviour
{
    public Coroutine StartCoroutine(IEnumerator routine) => World.StartCo(this, routine);
    public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
    public void StopAllCoroutines() { foreach (var c in World.routines) if (ReferenceEquals(c.owner, this)) c.done = true; }
}

public class Transform : Component
{
    [SerializeField] Vector3 _lp;
    [SerializeField] Quaternion _lr = Quaternion.identity;
    [SerializeField] Vector3 _ls = Vector3.one;
    internal Transform parentT;
    internal readonly List<Transform> kids = new();

    public Vector3 localPosition { get => _lp; set => _lp = value; }
    public Quaternion localRotation { get => _lr; set => _lr = value.normalized; }
    public Vector3 localScale { get => _ls; set => _ls = value; }
    public Vector3 localEulerAngles { get => _lr.eulerAngles; set => _lr = Quaternion.Euler(value); }
    public Transform parent { get => parentT; set => SetParent(value); }
    public Transform root => parentT is null ? this : parentT.root;

    public Vector3 position
    {
        get => parentT is null ? _lp : parentT.TransformPoint(_lp);
        set => _lp = parentT is null ? value : parentT.InverseTransformPoint(value);
    }
    public Quaternion rotation
    {
        get => parentT is null ? _lr : parentT.rotation * _lr;
        set => _lr = (parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value).normalized;
    }
    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 lossyScale => parentT is null ? _ls : Vector3.Scale(parentT.lossyScale, _ls);
    public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;

    public Vector3 TransformPoint(Vector3 position)
    {
        var l = _lp + _lr * Vector3.Scale(_ls, position);
        return parentT is null ? l : parentT.TransformPoint(l);
    }
    public Vector3 InverseTransformPoint(Vector3 position)
    {
        if (parentT is not null) position = parentT.InverseTransformPoint(position);
        var v = Quaternion.Inverse(_lr) * (position - _lp);
        return new Vector3(Div(v.x, _ls.x), Div(v.y, _ls.y), Div(v.z, _ls.z));
    }
    internal static float Div(float a, float b) => b == 0 ? 0 : a / b;

    public void SetPositionAndRotation(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }
    public void LookAt(Transform target) => LookAt(target.position);
    public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
    public void LookAt(Vector3 worldPosition, Vector3 worldUp)
    {
        var d = worldPosition - position;
        if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
    }

    public void SetParent(Transform parent) => SetParent(parent, true);
    public void SetParent(Transform parent, bool worldPositionStays) => World.SetParent(this, parent, worldPositionStays);
    public bool IsChildOf(Transform parent) => ReferenceEquals(this, parent) || parentT is not null && parentT.IsChildOf(parent);
}

public sealed class RectTransform : Transform
{
    /// <summary>
    /// Read and written straight from localPosition's x and y; in Unity it is measured from the
    /// anchors' reference point, so the two agree only when that point sits at the parent's pivot.
    /// </summary>
    public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
}

public class YieldInstruction { }
public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) => this.seconds = seconds; }
public sealed class WaitForEndOfFrame : YieldInstruction { }
public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner;
    internal readonly Stack<IEnumerator> stack = new();
    internal bool done, eof;
    internal int frame;
    internal float until = float.NegativeInfinity;
    internal Coroutine after;
}
