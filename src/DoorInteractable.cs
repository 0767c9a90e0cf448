/*
 * Each frame, until the door is opened, this measures the player's squared distance to this object
 * and, when in range, shows the open hint if a key is held or the no-key hint if not, turning the
 * visible one toward the camera. Pressing interact in range with a key opens the door. Opening
 * swings the door 90 degrees about its local Y axis with an ease-out curve. MarkOpened and
 * ResetDoor set the open or closed pose instantly, both measured from the rotation captured in
 * Awake.
 */
using UnityEngine;

public class DoorInteractable : MonoBehaviour
{
    [Header("Interaction")]
    [SerializeField] private float interactRadius = 3f;

    [Header("Hint")]
    [Tooltip("World-space Canvas '[E] Открыть' — показывается когда ключ есть")]
    [SerializeField] private GameObject hintCanvas;
    [Tooltip("World-space Canvas 'Нужен ключ' — показывается когда ключа нет")]
    [SerializeField] private GameObject noKeyHintCanvas;

    [Header("Door Animation")]
    [Tooltip("Transform объекта двери, который поворачивается")]
    [SerializeField] private Transform doorTransform;
    [SerializeField] private float openDuration = 0.5f;

    private bool _isOpen;
    private Transform _playerTransform;
    private ThirdPersonController _controller;
    private Camera _mainCamera;
    private Quaternion _closedRot;
    /// <summary>
    /// The squared radius is cached once in Awake, so changing interactRadius at runtime only moves
    /// the gizmo, not the real range; a radius of 3 gives 9.
    /// </summary>
    private float _interactRadiusSqr;

    public bool IsOpen => _isOpen;

    private void Awake()
    {
        // The rotation at Awake is treated as the closed pose, and MarkOpened and ResetDoor both
        // compute their rotations from it.
        if (doorTransform != null) _closedRot = doorTransform.localRotation;
        _interactRadiusSqr = interactRadius * interactRadius;
    }

    private void Start()
    {
        _controller = ThirdPersonController.Instance;
        if (_controller != null)
            _playerTransform = _controller.transform;

        _mainCamera = Camera.main;

        // Оба канваса выключены по умолчанию — Update сам включит нужный
        if (hintCanvas) hintCanvas.SetActive(false);
        if (noKeyHintCanvas) noKeyHintCanvas.SetActive(false);
    }

    private void Update()
    {
        // After opening, no hints or input are handled until ResetDoor clears the flag.
        if (_isOpen) return;

        // Ссылка на игрока могла стать "отменённым" Unity-null'ом после смены сцены.
        if (_controller == null)
        {
            _controller = ThirdPersonController.Instance;
            if (_controller != null)
                _playerTransform = _controller.transform;
        }
        // With no player found yet, nothing is shown and the hints keep their last state.
        if (_playerTransform == null) return;

        // Игрок выключен во время боя — скрываем оба хинта, взаимодействие недоступно
        if (_controller == null || !_controller.enabled)
        {
            if (hintCanvas && hintCanvas.activeSelf) hintCanvas.SetActive(false);
            if (noKeyHintCanvas && noKeyHintCanvas.activeSelf) noKeyHintCanvas.SetActive(false);
            return;
        }

        // Squared distances skip a square root: a player 2 m away gives 4, which is within 9.
        float distSqr = (transform.position - _playerTransform.position).sqrMagnitude;
        bool  inRange = distSqr <= _interactRadiusSqr;
        bool  hasKey  = KeyStorage.HasKey;

        // Оба канваса обновляются независимо.
        if (hintCanvas)
        {
            bool shouldShow = inRange && hasKey;
            // SetActive is called only when the state actually changes, not every frame.
            if (hintCanvas.activeSelf != shouldShow) hintCanvas.SetActive(shouldShow);
            if (shouldShow)
            {
                if (_mainCamera == null) _mainCamera = Camera.main;
                // LookAt points the canvas's forward axis at the camera position.
                if (_mainCamera != null) hintCanvas.transform.LookAt(_mainCamera.transform);
            }
        }

        if (noKeyHintCanvas)
        {
            bool shouldShow = inRange && !hasKey;
            if (noKeyHintCanvas.activeSelf != shouldShow) noKeyHintCanvas.SetActive(shouldShow);
            if (shouldShow)
            {
                if (_mainCamera == null) _mainCamera = Camera.main;
                if (_mainCamera != null) noKeyHintCanvas.transform.LookAt(_mainCamera.transform);
            }
        }

        // The key press counts only while in range and holding a key, the same condition that
        // shows the open hint.
        if (inRange && hasKey && IsInteractPressedThisFrame())
            OpenDoor();
    }

    private static bool IsInteractPressedThisFrame()
        => MobileInputBridge.IsInteractPressedThisFrame();

    private void OpenDoor()
    {
        // The flag is set before the coroutine starts, so Update returns early from the next frame
        // on and a second press cannot start another swing.
        _isOpen = true;
        if (hintCanvas) hintCanvas.SetActive(false);
        if (noKeyHintCanvas) noKeyHintCanvas.SetActive(false);
        StartCoroutine(OpenAnimation());
    }

    private System.Collections.IEnumerator OpenAnimation()
    {
        if (doorTransform == null) yield break;

        // The swing starts from the current rotation, not from _closedRot.
        Quaternion startRot = doorTransform.localRotation;
        Quaternion endRot   = startRot * Quaternion.Euler(0f, 90f, 0f);

        float elapsed = 0f;
        while (elapsed < openDuration)
        {
            elapsed += Time.deltaTime;
            // Clamp01 keeps t at 1 when the last frame overshoots; with openDuration 0 the loop
            // never runs and the line after it sets the end pose.
            float t = Mathf.Clamp01(elapsed / openDuration);
            doorTransform.localRotation = Quaternion.Lerp(startRot, endRot, EaseOutCubic(t));
            yield return null;
        }

        // Snaps to the exact end rotation, whatever the last frame's t was.
        doorTransform.localRotation = endRot;
    }

    // Применяет состояние «открыто» мгновенно, без анимации.
    public void MarkOpened()
    {
        _isOpen = true;
        if (hintCanvas) hintCanvas.SetActive(false);
        if (noKeyHintCanvas) noKeyHintCanvas.SetActive(false);
        // Computed from _closedRot, this matches the animation's end pose when the swing started
        // from the closed rotation.
        if (doorTransform != null)
            doorTransform.localRotation = _closedRot * Quaternion.Euler(0f, 90f, 0f);
    }

    // Закрывает дверь мгновенно и сбрасывает внутреннее состояние.
    public void ResetDoor()
    {
        // Stopping coroutines first keeps a running swing from overwriting the closed rotation on
        // later frames.
        StopAllCoroutines();
        _isOpen = false;
        if (doorTransform != null) doorTransform.localRotation = _closedRot;
        if (hintCanvas) hintCanvas.SetActive(false);
        if (noKeyHintCanvas) noKeyHintCanvas.SetActive(false);
    }

    /// <summary>
    /// At t = 0.5 this gives 1 - 0.5³ = 0.875, so most of the swing happens early.
    /// </summary>
    private static float EaseOutCubic(float t) => 1f - Mathf.Pow(1f - t, 3f);

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, interactRadius);
    }
}
