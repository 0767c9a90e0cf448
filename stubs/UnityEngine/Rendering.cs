// Stand-in for Unity's rendering-side objects (there is no renderer): Light, ParticleSystem, Shader, Material, Sprite, Gizmos.
using System.Collections.Generic;

namespace UnityEngine;

public class Light : Behaviour
{
    [field: SerializeField] public float intensity { get; set; } = 1f;
    [field: SerializeField] public Color color { get; set; } = Color.white;
}

public class ParticleSystem : Component
{
    /// <summary>
    /// Play and Stop have empty bodies here, unlike Unity, where they start and stop emission, so
    /// the system's state never changes.
    /// </summary>
    public void Play() { }
    public void Stop() { }
}

public sealed class Shader : Object
{
    static readonly Dictionary<string, Shader> _all = new();
    public static Shader Find(string name) => _all.TryGetValue(name, out var s) ? s : _all[name] = new Shader { name = name };
    public static int PropertyToID(string name) => Names.Hash(name);
}

public class Material : Object
{
    readonly Dictionary<int, object> _p = new();
    public Material(Shader shader) { this.shader = shader; name = shader ? shader.name : ""; }
    public Material(Material source) { shader = source.shader; name = source.name; foreach (var kv in source._p) _p[kv.Key] = kv.Value; }
    public Shader shader { get; set; }
    public void SetColor(int nameID, Color value) => _p[nameID] = value;
    public void SetFloat(int nameID, float value) => _p[nameID] = value;
}

public class Sprite : Object { }

public static class Gizmos
{
    public static Color color { get; set; } = Color.white;
    public static void DrawWireSphere(Vector3 center, float radius) { }
}
