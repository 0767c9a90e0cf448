/*
 * Shows a smoothed FPS figure, averaging unscaled frame time so time scale doesn't affect it.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSCounter : MonoBehaviour
{
    [SerializeField] private Text label;
    private float deltaTime;

    void Update()
    {
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
        float fps = 1f/deltaTime;
        label.text = string.Format("{0:0} FPS", fps);
    }
}
