using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

/// <summary>
/// Клип для TransformTweenTrack: ведёт объект из начальной точки в конечную за длину клипа.
/// Точки — объекты сцены, поэтому хранятся как ExposedReference и берутся из PlayableDirector.
/// </summary>
[System.Serializable]
public class TransformTweenClip : PlayableAsset, ITimelineClipAsset
{
    [Tooltip("Откуда начинается движение.")]
    public ExposedReference<Transform> startLocation;

    [Tooltip("Где движение заканчивается.")]
    public ExposedReference<Transform> endLocation;

    public ClipCaps clipCaps => ClipCaps.Blending;

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        ScriptPlayable<TransformTweenBehaviour> playable =
            ScriptPlayable<TransformTweenBehaviour>.Create(graph);

        TransformTweenBehaviour behaviour = playable.GetBehaviour();
        IExposedPropertyTable resolver = graph.GetResolver();
        behaviour.startLocation = startLocation.Resolve(resolver);
        behaviour.endLocation   = endLocation.Resolve(resolver);
        return playable;
    }
}
