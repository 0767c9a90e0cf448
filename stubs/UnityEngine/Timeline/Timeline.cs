// Stand-in for Unity's Timeline (TimelineAsset, TrackAsset, TimelineClip, attributes): tracks of clips that PlayableDirector plays.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [Flags]
    public enum ClipCaps { None = 0, Looping = 1, Extrapolation = 2, ClipIn = 4, SpeedMultiplier = 8, Blending = 16, All = ~None }

    public interface ITimelineClipAsset { ClipCaps clipCaps { get; } }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        /// <summary>
        /// Unity keeps this color; the stub drops it.
        /// </summary>
        public TrackColorAttribute(float r, float g, float b) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public TrackClipTypeAttribute(Type clipClass) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackBindingTypeAttribute : Attribute
    {
        public TrackBindingTypeAttribute(Type type) { }
    }

    public class TimelineClip
    {
        public double start { get; set; }
        public double duration { get; set; }
        public double end => start + duration;
        public Object asset { get; set; }
    }

    public abstract class TrackAsset : PlayableAsset
    {
        internal readonly List<TimelineClip> clips = new();


        // As in Unity: a new clip goes after the last one; its length is the asset's duration, else 5 s.
        public TimelineClip CreateClip<T>() where T : PlayableAsset
        {
            // Unity throws if T is not one of the track's TrackClipType types; this stub adds any
            // PlayableAsset without that check.
            T asset = CreateInstance<T>();
            double d = asset.duration;
            var clip = new TimelineClip
            {
                asset = asset, start = duration,
                duration = double.IsInfinity(d) || d <= 0 ? 5.0 : d
            };
            clips.Add(clip);
            return clip;
        }

        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
            => Playable.Create(graph, inputCount);

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => Playable.Null;

        public override double duration
        {
            get { double end = 0; foreach (TimelineClip c in clips) end = Math.Max(end, c.end); return end; }
        }
    }

    public class TimelineAsset : PlayableAsset
    {
        private readonly List<TrackAsset> _tracks = new();

        public T CreateTrack<T>(TrackAsset parent, string trackName) where T : TrackAsset, new()
        {
            // The parent argument is ignored, so every track lands at top level; Unity nests it
            // under the given group track.
            T track = CreateInstance<T>();
            track.name = trackName;
            _tracks.Add(track);
            return track;
        }

        public T CreateTrack<T>(string trackName) where T : TrackAsset, new() => CreateTrack<T>(null, trackName);

        public IEnumerable<TrackAsset> GetOutputTracks() => _tracks;

        // PlayableDirector builds the graph itself (track -> mixer, clip -> mixer input).
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => Playable.Null;

        public override double duration
        {
            get { double end = 0; foreach (TrackAsset t in _tracks) end = Math.Max(end, t.duration); return end; }
        }
    }
}
