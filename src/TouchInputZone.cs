/*
 * Turns pointer presses and drags on a UI element into move or look input for a
 * ThirdPersonController, chosen by the serialized mode. A press claims the zone for one pointer id
 * and records where it started. Only drags from that same pointer are forwarded. Release or
 * disabling clears the matching controller input and frees the zone.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchInputZone : MonoBehaviour,
    IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public enum ZoneMode { Move, Look }

    [Header("Mode")]
    [SerializeField] private ZoneMode mode;

    [Header("Move")]
    [Tooltip("Смещение пальца в пикселях, которое соответствует полному отклонению (1.0).")]
    [SerializeField] private float moveFullRangePixels = 120f;

    [Header("Look")]
    [Tooltip("Множитель для дельты перетаскивания правой зоны.")]
    [SerializeField] private float lookDeltaMultiplier = 1f;

    [Header("Optional Ref")]
    [SerializeField] private ThirdPersonController controller;

    /// <summary>
    /// -999 marks that no pointer holds the zone; _isActive is checked first, so the id is only
    /// compared while a pointer is held.
    /// </summary>
    private int _activePointerId = -999;
    private bool _isActive;
    private Vector2 _startScreenPos;

    private void OnEnable()
    {
        _activePointerId = -999;
        _isActive = false;
    }

    private void OnDisable()
    {
        // Releasing here keeps a zone disabled mid-drag from leaving its last move or look value
        // set on the controller.
        ReleaseInput();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A second finger landing while one is held is ignored, so the first finger keeps control
        // until it lifts.
        if (_isActive)
            return;

        _isActive = true;
        _activePointerId = eventData.pointerId;
        _startScreenPos = eventData.position;

        EnsureController();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!_isActive || eventData.pointerId != _activePointerId)
            return;

        if (!EnsureController())
            return;

        if (mode == ZoneMode.Move)
        {
            // Move input is the offset from the press point, not a per-frame delta: 60 px right
            // with a range of 120 gives (0.5, 0), and 240 px clamps to length 1.
            Vector2 delta = eventData.position - _startScreenPos;
            // The floor of 1 keeps a zero or negative range from dividing by zero or flipping
            // direction.
            float range = Mathf.Max(1f, moveFullRangePixels);
            Vector2 input = Vector2.ClampMagnitude(delta / range, 1f);
            controller.SetMoveInput(input);
        }
        else
        {
            // Look uses the movement since the previous drag event, scaled by the multiplier, not
            // the distance from the press point.
            Vector2 look = eventData.delta * lookDeltaMultiplier;
            controller.SetLookInput(look);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!_isActive || eventData.pointerId != _activePointerId)
            return;

        ReleaseInput();
    }

    /// <summary>
    /// Lookup order is the serialized field, then the static Instance, then a scene search, and any
    /// hit is cached in the field.
    /// </summary>
    private bool EnsureController()
    {
        if (controller != null)
            return true;

        controller = ThirdPersonController.Instance;
        if (controller != null)
            return true;

        controller = FindAnyObjectByType<ThirdPersonController>();
        return controller != null;
    }

    private void ReleaseInput()
    {
        if (controller != null)
        {
            if (mode == ZoneMode.Move)
                controller.ClearMoveInput();
            else
                controller.ClearLookInput();
        }

        _isActive = false;
        _activePointerId = -999;
    }
}
