/*
 * Each frame, places the bound Transform at a weighted blend of its pose from before the Timeline
 * and the poses of the active tween clips. A clip's pose moves from its start point to its end
 * point as the clip plays.
 */
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Микшер TransformTweenTrack: ставит привязанный Transform между точками клипов
/// по прогрессу и весу каждого клипа. Остаток веса оставляет исходное положение.
/// </summary>
public class TransformTweenMixerBehaviour : PlayableBehaviour
{
    /// <summary>
    /// When true, OnGraphStop returns the target to the pose captured on the first frame.
    /// </summary>
    public bool restoreOnStop;

    /// <summary>
    /// Null means the original pose still has to be captured; OnGraphStop clears it so the next
    /// playback captures it again.
    /// </summary>
    private Transform _target;
    private Vector3 _originalPosition;
    private Quaternion _originalRotation;

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        Transform target = playerData as Transform;
        // playerData is the track binding; without a Transform nothing is moved.
        if (target == null) return;

        // Первый кадр: запоминаем, где объект стоял до Timeline
        if (_target == null)
        {
            _target = target;
            _originalPosition = target.position;
            _originalRotation = target.rotation;
        }

        // Whatever the clip weights leave short of 1 seeds the running total, so the original pose
        // keeps that share.
        float totalWeight = 0f;
        int inputCount = playable.GetInputCount();
        for (int i = 0; i < inputCount; i++)
            totalWeight += playable.GetInputWeight(i);

        // Смешиваем накопительно: каждый клип сдвигает результат на долю своего веса
        float accumulated = Mathf.Max(0f, 1f - totalWeight);
        Vector3 position = _originalPosition;
        Quaternion rotation = _originalRotation;

        for (int i = 0; i < inputCount; i++)
        {
            float weight = playable.GetInputWeight(i);
            if (weight <= 0f) continue;

            ScriptPlayable<TransformTweenBehaviour> input =
                (ScriptPlayable<TransformTweenBehaviour>)playable.GetInput(i);
            TransformTweenBehaviour clip = input.GetBehaviour();
            if (clip == null || clip.startLocation == null || clip.endLocation == null) continue;

            double duration = input.GetDuration();
            // Progress runs from 0 to 1 over the clip; a zero-length clip goes straight to its end
            // point.
            float progress = duration > 0 ? Mathf.Clamp01((float)(input.GetTime() / duration)) : 1f;

            Vector3 clipPosition = Vector3.Lerp(clip.startLocation.position, clip.endLocation.position, progress);
            Quaternion clipRotation = Quaternion.Slerp(clip.startLocation.rotation, clip.endLocation.rotation, progress);

            accumulated += weight;
            // Blending by weight / accumulated gives every clip its own share. Two clips of 0.5:
            // the first sets the pose to clip A (0.5/0.5), the second moves halfway toward B
            // (0.5/1). One clip of 0.3: 0.3/1 moves 30% toward it from the original pose.
            position = Vector3.Lerp(position, clipPosition, weight / accumulated);
            rotation = Quaternion.Slerp(rotation, clipRotation, weight / accumulated);
        }

        target.SetPositionAndRotation(position, rotation);
    }

    public override void OnGraphStop(Playable playable)
    {
        // Timeline остановлен: возвращаем объект туда, где он был
        if (restoreOnStop && _target != null)
            _target.SetPositionAndRotation(_originalPosition, _originalRotation);
        // Reset so the next playback captures the target's pose again.
        _target = null;
    }
}
