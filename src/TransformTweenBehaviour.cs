using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Данные одного клипа TransformTweenClip: найденные в сцене начальная и конечная точки.
/// Двигает объект микшер трека (TransformTweenMixerBehaviour).
/// </summary>
public class TransformTweenBehaviour : PlayableBehaviour
{
    public Transform startLocation;
    public Transform endLocation;
}
