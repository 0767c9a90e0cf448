// Stand-in for Unity's Animator: clips played by trigger name, state info, animation events sent to the object's scripts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

internal static class Names
{
    static readonly Dictionary<int, string> _byHash = new();
    internal static int Hash(string s)
    {
        uint h = 2166136261;
        foreach (var ch in s ?? "") h = (h ^ ch) * 16777619;
        _byHash[(int)h] = s;
        return (int)h;
    }
    internal static string Of(int hash) => _byHash.TryGetValue(hash, out var s) ? s : "#" + hash;
}

public sealed class AnimationEvent
{
    public string functionName = "";
    public float time;
}

public sealed class AnimationClip : Object
{
    readonly List<AnimationEvent> _events = new();
    /// <summary>
    /// Settable here, with a default of one second. Unity's AnimationClip.length is read-only and
    /// comes from the clip's own curves.
    /// </summary>
    public float length { get; set; } = 1f;
    public AnimationEvent[] events { get => _events.ToArray(); set { _events.Clear(); _events.AddRange(value ?? Array.Empty<AnimationEvent>()); } }
    public void AddEvent(AnimationEvent evt) => _events.Add(evt);
}

public class RuntimeAnimatorController : Object
{
    AnimationClip[] _clips = Array.Empty<AnimationClip>();
    public AnimationClip[] animationClips { get => _clips; set => _clips = value ?? Array.Empty<AnimationClip>(); }
}

public struct AnimatorStateInfo
{
    readonly string _name;
    readonly float _time;
    internal AnimatorStateInfo(string name, float time, float length) { _name = name; _time = time; this.length = length; }
    public bool IsName(string name) => _name != null && (name == _name || name == "Base Layer." + _name);
    public float normalizedTime => length > 0 ? _time / length : 0f;
    public float length { get; }
}

// SetTrigger with a clip's name (in the current controller) plays that clip from its start; at its end the state is empty again.
// Other parameters do nothing: there are no transitions.
public class Animator : Behaviour
{
    [SerializeField] RuntimeAnimatorController _controller;
    AnimationClip _clip;
    double _time;

    public RuntimeAnimatorController runtimeAnimatorController { get => _controller; set { _controller = value; Stop(); } }
    public static int StringToHash(string name) => Names.Hash(name);
    internal string Playing => _clip?.name;

    public void SetTrigger(string name) => Begin(name);
    public void SetTrigger(int id) => SetTrigger(Names.Of(id));
    public void SetBool(string name, bool value) { }
    public void SetBool(int id, bool value) => SetBool(Names.Of(id), value);
    public void SetFloat(string name, float value) { }
    public void SetFloat(int id, float value) => SetFloat(Names.Of(id), value);
    /// <summary>
    /// layerIndex is ignored and the single clip being played is reported, whereas Unity returns
    /// the state of the given layer.
    /// </summary>
    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => _clip is null ? default : new AnimatorStateInfo(_clip.name, (float)_time, _clip.length);

    bool Begin(string name)
    {
        var clip = _controller?.animationClips.FirstOrDefault(c => c != null && c.name == name);
        if (clip is null || !isActiveAndEnabled) return false;
        _clip = clip;
        _time = 0;
        return true;
    }

    void Stop() { _clip = null; _time = 0; }
    void OnDisable() => Stop();
    void Update()
    {
        var clip = _clip;
        if (clip is null) return;
        double from = _time, to = _time + Time.deltaTime;
        bool end = to >= clip.length;
        foreach (var e in clip.events.OrderBy(e => e.time))
        {
            if (e.time < from || e.time >= to && !end) continue;
            World.AnimEvent(gameObject, e, clip);
            if (!ReferenceEquals(_clip, clip)) return;
        }
        if (end) Stop(); else _time = to;
    }
}
