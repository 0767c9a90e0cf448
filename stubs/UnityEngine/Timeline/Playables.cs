// Stand-in for Unity's Playables (graph, playables, behaviours, PlayableDirector): the director plays timeline tracks each frame.
using System;
using System.Collections.Generic;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
    internal sealed class PlayableNode
    {
        internal PlayableBehaviour behaviour; internal Playable[] inputs; internal float[] weights;
        internal double time, duration = double.PositiveInfinity;
    }

    internal sealed class GraphData
    {
        internal readonly List<PlayableNode> nodes = new();
        internal IExposedPropertyTable resolver; internal bool playing, destroyed;
    }

    public struct PlayableGraph
    {
        internal GraphData data;

        public static PlayableGraph Create(string name = null) => new() { data = new() };
        public bool IsValid() => data != null && !data.destroyed;
        public IExposedPropertyTable GetResolver() => data?.resolver;

        public void Play()
        {
            if (IsValid()) data.playing = true;
        }

        public void Stop()
        {
            if (!IsValid() || !data.playing) return;
            data.playing = false;
            foreach (PlayableNode n in data.nodes.ToArray()) n.behaviour?.OnGraphStop(new Playable(n));
        }

        public void Destroy()
        {
            if (!IsValid()) return;
            Stop();
            data.destroyed = true;
        }

        internal Playable AddNode(int inputCount, PlayableBehaviour behaviour)
        {
            if (!IsValid()) throw new InvalidOperationException("PlayableGraph is not valid");
            var n = new PlayableNode { behaviour = behaviour, inputs = new Playable[inputCount], weights = new float[inputCount] };
            data.nodes.Add(n);
            return new Playable(n);
        }
    }

    public struct PlayableHandle { internal PlayableNode node; }

    public interface IPlayable { PlayableHandle GetHandle(); }

    public struct Playable : IPlayable
    {
        private readonly PlayableNode _node;
        internal Playable(PlayableNode node) { _node = node; }

        public static Playable Null => default;
        public static Playable Create(PlayableGraph graph, int inputCount = 0) => graph.AddNode(inputCount, null);
        public PlayableHandle GetHandle() => new PlayableHandle { node = _node };
    }

    public static class PlayableExtensions
    {
        private static PlayableNode N<U>(U p) where U : struct, IPlayable => p.GetHandle().node;

        public static int GetInputCount<U>(this U playable) where U : struct, IPlayable => N(playable)?.inputs.Length ?? 0;
        private static bool Has(PlayableNode n, int i) => n != null && i >= 0 && i < n.inputs.Length;
        public static Playable GetInput<U>(this U playable, int i) where U : struct, IPlayable => Has(N(playable), i) ? N(playable).inputs[i] : Playable.Null;
        public static float GetInputWeight<U>(this U playable, int i) where U : struct, IPlayable => Has(N(playable), i) ? N(playable).weights[i] : 0f;
        public static void SetInputWeight<U>(this U playable, int i, float weight) where U : struct, IPlayable { if (Has(N(playable), i)) N(playable).weights[i] = weight; }
        public static double GetTime<U>(this U playable) where U : struct, IPlayable => N(playable)?.time ?? 0;
        public static void SetTime<U>(this U playable, double value) where U : struct, IPlayable { if (N(playable) != null) N(playable).time = value; }
        public static double GetDuration<U>(this U playable) where U : struct, IPlayable => N(playable)?.duration ?? 0;
        public static void SetDuration<U>(this U playable, double value) where U : struct, IPlayable { if (N(playable) != null) N(playable).duration = value; }
    }

    public struct ScriptPlayable<T> : IPlayable where T : PlayableBehaviour, new()
    {
        private PlayableHandle _handle;

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0) => Make(graph, new T(), inputCount);
        private static ScriptPlayable<T> Make(PlayableGraph graph, T behaviour, int inputCount)
            => new() { _handle = graph.AddNode(inputCount, behaviour).GetHandle() };

        public PlayableHandle GetHandle() => _handle;
        public T GetBehaviour() => _handle.node?.behaviour as T;

        public static implicit operator Playable(ScriptPlayable<T> playable) => new Playable(playable._handle.node);
        public static explicit operator ScriptPlayable<T>(Playable playable)
        {
            PlayableNode n = playable.GetHandle().node;
            if (n != null && !(n.behaviour is T)) throw new InvalidCastException("Not a ScriptPlayable<" + typeof(T).Name + ">");
            return new() { _handle = new() { node = n } };
        }
    }

    public struct FrameData
    {
        public float deltaTime { get; internal set; }
        public float weight { get; internal set; }
    }

    /// <summary>
    /// Only OnGraphStop and ProcessFrame are ever called here, unlike Unity, which also calls
    /// OnPlayableCreate, OnGraphStart, OnBehaviourPlay, OnBehaviourPause, PrepareFrame and
    /// OnPlayableDestroy.
    /// </summary>
    public abstract class PlayableBehaviour
    {
        public virtual void OnGraphStop(Playable playable) { }
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
        public virtual double duration => double.PositiveInfinity;
    }

    // No exposed names here: Resolve returns defaultValue (scenes are built by code, not the editor).
    public interface IExposedPropertyTable { }

    public struct ExposedReference<T> where T : Object
    {
        public Object defaultValue;
        public T Resolve(IExposedPropertyTable resolver) => defaultValue as T;
    }

    public enum PlayState { Paused, Playing }

    public class PlayableDirector : Behaviour, IExposedPropertyTable
    {
        // Serialized, so that Instantiate copies them as in Unity.
        [SerializeField] private PlayableAsset m_PlayableAsset;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private List<Object> m_BindingKeys = new(), m_BindingValues = new();
        private readonly List<(TrackAsset track, Playable mixer)> _mixers = new();
        private PlayableGraph _graph;

        public PlayableAsset playableAsset { get => m_PlayableAsset; set => m_PlayableAsset = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public double time { get; set; }
        public double duration => playableAsset != null ? playableAsset.duration : 0;
        public PlayState state { get; private set; }

        public void SetGenericBinding(Object key, Object value)
        {
            int i = m_BindingKeys.FindIndex(k => ReferenceEquals(k, key));
            if (i >= 0) m_BindingValues[i] = value;
            else if (key is not null) { m_BindingKeys.Add(key); m_BindingValues.Add(value); }
        }

        public Object GetGenericBinding(Object key)
        {
            int i = m_BindingKeys.FindIndex(k => ReferenceEquals(k, key));
            return i >= 0 ? m_BindingValues[i] : null;
        }

        public void Play()
        {
            // Only a TimelineAsset starts playback here, and any other PlayableAsset is silently
            // ignored, unlike Unity, where the director plays any PlayableAsset through its
            // CreatePlayable.
            if (state == PlayState.Playing || !(playableAsset is TimelineAsset timeline)) return;
            _graph = PlayableGraph.Create(name);
            _graph.data.resolver = this;
            foreach (TrackAsset track in timeline.GetOutputTracks())
            {
                List<TimelineClip> clips = track.clips;
                Playable mixer = track.CreateTrackMixer(_graph, gameObject, clips.Count);
                PlayableNode m = mixer.GetHandle().node;
                for (int i = 0; m != null && i < clips.Count && i < m.inputs.Length; i++)
                {
                    Playable input = clips[i].asset is PlayableAsset a ? a.CreatePlayable(_graph, gameObject) : Playable.Null;
                    input.SetDuration(clips[i].duration);
                    m.inputs[i] = input;
                }
                _mixers.Add((track, mixer));
            }
            state = PlayState.Playing;
            _graph.Play();
            Evaluate(false);
        }

        public void Stop()
        {
            state = PlayState.Paused;
            PlayableGraph g = _graph;
            _graph = default;
            _mixers.Clear();
            time = 0;
            g.Destroy();
        }

        private void OnEnable() { if (playOnAwake) Play(); }
        private void OnDisable() => Stop();
        private void OnDestroy() => Stop();

        private void Update()
        {
            if (state != PlayState.Playing) return;
            time += Time.deltaTime;
            bool atEnd = time >= duration;
            if (atEnd) time = duration;
            Evaluate(atEnd);
            if (atEnd) Stop();
        }

        private void Evaluate(bool atEnd)
        {
            var info = new FrameData { deltaTime = Time.deltaTime, weight = 1f };
            foreach ((TrackAsset track, Playable mixer) in _mixers.ToArray())
            {
                List<TimelineClip> clips = track.clips;
                for (int i = 0; i < clips.Count && i < mixer.GetInputCount(); i++)
                {
                    TimelineClip c = clips[i];
                    // A clip's weight is only 1 inside its span and 0 outside it, so overlapping
                    // clips both get 1, unlike Timeline, which sets weights from ease-in, ease-out
                    // and blend curves.
                    bool inside = time >= c.start && (time < c.end || (atEnd && time <= c.end));
                    mixer.SetInputWeight(i, inside ? 1f : 0f);
                    mixer.GetInput(i).SetTime(Math.Clamp(time - c.start, 0, c.duration));
                }
                mixer.GetHandle().node?.behaviour?.ProcessFrame(mixer, info, GetGenericBinding(track));
            }
        }
    }
}
