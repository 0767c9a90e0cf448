/*
 * Rotates this UI element every frame so its X axis points at the mouse cursor. The canvas camera
 * used for the conversion is found once in Start.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class WheelRotator : MonoBehaviour
{
    private Canvas _canvas;
    private Camera _uiCamera;

    void Start()
    {
        _canvas = GetComponentInParent<Canvas>();
        // An overlay canvas needs a null camera for the conversion.
        _uiCamera = _canvas != null && _canvas.renderMode != RenderMode.ScreenSpaceOverlay
            ? _canvas.worldCamera
            : null;
    }

    void Update()
    {
        Vector2 mouseScreen = Mouse.current.position.ReadValue();

        RectTransformUtility.ScreenPointToWorldPointInRectangle(
            transform as RectTransform, mouseScreen, _uiCamera, out Vector3 mouseWorld);

        Vector3 dir = mouseWorld - transform.position;
        // A cursor straight above the pivot gives 90 degrees.
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0, 0, angle);
    }
}
