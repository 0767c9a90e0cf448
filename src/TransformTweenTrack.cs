using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

/// <summary>
/// Timeline Track для трансформаций.
/// Создайте его через Timeline: правый клик по треку → Tracks → Transform Tween Track.
/// Затем добавьте клипы Transform Tween внутрь трека.
/// </summary>
[TrackColor(0.15f, 0.65f, 0.9f)]
[TrackClipType(typeof(TransformTweenClip))]
[TrackBindingType(typeof(Transform))]
public class TransformTweenTrack : TrackAsset
{
    [Tooltip("Восстановить Transform в исходное состояние при остановке Timeline.")]
    public bool restoreOnStop = false;

    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
        ScriptPlayable<TransformTweenMixerBehaviour> mixer =
            ScriptPlayable<TransformTweenMixerBehaviour>.Create(graph, inputCount);
        mixer.GetBehaviour().restoreOnStop = this.restoreOnStop;
        return mixer;
    }
}
