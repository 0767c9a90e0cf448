/*
 * Moves and rotates this object from its current pose to a target transform over
 * transitionDuration seconds, stepping once per frame, then snaps exactly onto the target.
 */
using UnityEngine;
using Cysharp.Threading.Tasks;

public class BattleCamera : MonoBehaviour
{
    [SerializeField]
    private float transitionDuration = 1f;
    public void StartTransition(Transform target)
    {
        ToBattleAsync(target).Forget();
    }
    private async UniTaskVoid ToBattleAsync(Transform target)
    {
        Vector3 startPosition = transform.position;
        Quaternion startRotation = transform.rotation;
        float elapsed = 0f;

        while (elapsed < transitionDuration)
        {
            transform.position = Vector3.Lerp(startPosition, target.position, elapsed / transitionDuration);
            transform.rotation = Quaternion.Lerp(startRotation, target.rotation, elapsed / transitionDuration);
            // Elapsed grows only after the pose is set, so the first frame leaves the object at
            // its start pose; the snap below covers the last fraction.
            elapsed += Time.deltaTime;
            await UniTask.Yield();
        }

        transform.position = target.position;
        transform.rotation = target.rotation;
    }
}
