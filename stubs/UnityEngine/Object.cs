// Stand-in for Unity's UnityEngine.Object, ScriptableObject, the inspector attributes and the field copying behind Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine;

[Flags]
public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
public enum FindObjectsSortMode { None }
public enum FindObjectsInactive { Exclude, Include }

public class Object
{
    static int _ids;
    readonly int _id = ++_ids;
    internal string _name = "";
    internal bool destroyed, dying;
    public HideFlags hideFlags { get; set; }

    public string name
    {
        get => this is Component c && c.go is not null ? c.go._name : _name;
        set { if (this is Component c && c.go is not null) c.go._name = value ?? ""; else _name = value ?? ""; }
    }

    public override string ToString() => $"{name} ({GetType().FullName})";
    public override bool Equals(object other) => other is Object o ? this == o : other is null && !Alive(this);
    public override int GetHashCode() => _id;

    internal static bool Alive(Object o) => o is not null && !o.destroyed;
    public static implicit operator bool(Object exists) => Alive(exists);
    public static bool operator ==(Object x, Object y) => Alive(x) ? ReferenceEquals(x, y) : !Alive(y);
    public static bool operator !=(Object x, Object y) => !(x == y);

    public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)World.Clone(original, parent, false, null, null);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)World.Clone(original, null, false, position, rotation);

    public static void Destroy(Object obj, float t = 0f) => World.Destroy(obj, t);
    /// <summary>
    /// allowDestroyingAssets is ignored, so any object is destroyed at once, unlike Unity, which
    /// refuses to destroy an asset unless that flag is true.
    /// </summary>
    public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) => World.DestroyNow(obj);
    public static void DontDestroyOnLoad(Object target)
    {
        var g = target as GameObject ?? (target as Component)?.go;
        // A child object or its component marks its hierarchy root to be kept, unlike Unity, which
        // applies DontDestroyOnLoad only to root GameObjects and their components and warns
        // otherwise.
        if (g is not null) g.transform.root.go.keep = true;
    }

    public static T FindAnyObjectByType<T>(FindObjectsInactive findObjectsInactive = FindObjectsInactive.Exclude) where T : Object =>
        World.FindAll<T>(findObjectsInactive == FindObjectsInactive.Include).FirstOrDefault();
    public static T FindFirstObjectByType<T>(FindObjectsInactive findObjectsInactive = FindObjectsInactive.Exclude) where T : Object => FindAnyObjectByType<T>(findObjectsInactive);
    public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object => World.FindAll<T>(includeInactive).ToArray();
    public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => World.FindAll<T>(false).ToArray();
    public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object =>
        World.FindAll<T>(findObjectsInactive == FindObjectsInactive.Include).ToArray();
}

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    public static ScriptableObject CreateInstance(Type type)
    {
        var o = (ScriptableObject)Activator.CreateInstance(type, true);
        World.Msg(o, "Awake");
        World.Msg(o, "OnEnable");
        return o;
    }
}

// Unity's serialization rules: the fields a clone (and JsonUtility) carries over.
internal static class Ser
{
    static readonly Dictionary<Type, FieldInfo[]> _fields = new();
    static readonly HashSet<Type> Bases = new() { typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };

    internal static FieldInfo[] Fields(Type t)
    {
        if (_fields.TryGetValue(t, out var r)) return r;
        var list = new List<FieldInfo>();
        for (var x = t; x != null && !Bases.Contains(x); x = x.BaseType)
            foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsInitOnly && (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(SerializeField))) && IsSer(f.FieldType))
                    list.Add(f);
        return _fields[t] = list.ToArray();
    }

    static bool IsSer(Type t)
    {
        if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
        if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSer(t.GetElementType());
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSer(t.GetGenericArguments()[0]);
        if (typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
        if (t.Namespace?.StartsWith("System") == true || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
        return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
    }

    // Object references inside the clone are re-pointed through map; UnityEvents start empty (runtime listeners are not copied).
    static object Clone(object v, Dictionary<Object, Object> map, int depth)
    {
        switch (v)
        {
            case null: return null;
            case Object o: return map != null && map.TryGetValue(o, out var c) ? c : o;
            case UnityEventBase: return Activator.CreateInstance(v.GetType(), true);
            case string: return v;
            case Array a:
                var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) arr.SetValue(Clone(a.GetValue(i), map, depth), i);
                return arr;
            case IList l when v.GetType().IsGenericType:
                var list = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in l) list.Add(Clone(x, map, depth));
                return list;
        }
        if (v.GetType().IsValueType) return v;
        if (depth > 10) return null;
        var n = Activator.CreateInstance(v.GetType(), true);
        Copy(v, n, map, depth + 1);
        return n;
    }

    internal static void Copy(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
    {
        foreach (var f in Fields(src.GetType())) f.SetValue(dst, Clone(f.GetValue(src), map, depth));
    }
}

[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
public abstract class PropertyAttribute : Attribute { }
/// <summary>
/// These attribute constructors discard their arguments, unlike Unity, where HeaderAttribute,
/// TooltipAttribute, RangeAttribute, MinAttribute and ContextMenu keep header, tooltip, min, max or
/// menuItem in readonly fields.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
public class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
public class MinAttribute : PropertyAttribute { public MinAttribute(float min) { } }
[AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } }
[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
[AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute
{
    public Type m_Type0, m_Type1, m_Type2;
    public RequireComponent(Type requiredComponent, Type requiredComponent2 = null, Type requiredComponent3 = null)
    {
        m_Type0 = requiredComponent;
        m_Type1 = requiredComponent2;
        m_Type2 = requiredComponent3;
    }
}
