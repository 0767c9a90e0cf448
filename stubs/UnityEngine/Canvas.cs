// Stand-in for Unity's Canvas, CanvasGroup and RectTransformUtility (UI layout space: overlay canvases use screen pixels).
namespace UnityEngine;

public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

[RequireComponent(typeof(RectTransform))]
public sealed class Canvas : Behaviour
{
    [field: SerializeField] public RenderMode renderMode { get; set; }
    [field: SerializeField] public Camera worldCamera { get; set; }
}

public sealed class CanvasGroup : Behaviour
{
    [SerializeField] float _alpha = 1f;
    [field: SerializeField] public bool interactable { get; set; } = true;
    [field: SerializeField] public bool blocksRaycasts { get; set; } = true;
    public float alpha { get => _alpha; set => _alpha = Mathf.Clamp01(value); }
}

public static class RectTransformUtility
{
    public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
    {
        worldPoint = Vector3.zero;
        if (rect is null) return false;
        // Without a camera, this stub keeps the screen x and y and takes the rectangle's z even
        // for a turned rectangle; Unity projects along z onto the rectangle's plane.
        if (cam is null) { worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z); return true; }
        var ray = cam.ScreenPointToRay(screenPoint);
        var n = rect.rotation * Vector3.back;
        var den = Vector3.Dot(ray.direction, n);
        if (Mathf.Abs(den) < 1e-6f) return false;
        var d = Vector3.Dot(rect.position - ray.origin, n) / den;
        worldPoint = ray.GetPoint(d);
        return d >= 0;
    }
}
