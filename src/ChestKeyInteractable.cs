/*
 * Lets the player take a key from a chest. Update checks the squared distance to the player each
 * frame, shows and aims the hint while in range, and calls CollectKey on the interact press.
 * CollectKey sets the static KeyStorage.HasKey flag and starts the lid coroutine. Once _collected
 * is set, Update does nothing more. MarkCollected applies the opened look without touching the key
 * flag.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// MonoBehaviour сундука с ключом.
/// E-взаимодействие, анимация открытия крышки, выдача ключа в KeyStorage.
/// </summary>
public class ChestKeyInteractable : MonoBehaviour
{
    [Header("Interaction")]
    [SerializeField] private float interactRadius = 2.5f;

    [Header("Hint")]
    [Tooltip("World-space Canvas с надписью '[E] Взять ключ'")]
    [SerializeField] private GameObject hintCanvas;

    [Header("Chest FX")]
    [Tooltip("VFX-объект на сундуке — отключается при открытии")]
    [SerializeField] private GameObject chestVFX;
    [Tooltip("Transform крышки сундука (начальный X = -90°, конечный X = -200°)")]
    [SerializeField] private Transform lid;
    [Tooltip("Длительность анимации крышки (с)")]
    [SerializeField] private float lidDuration = 0.5f;

    private bool _collected;
    private Transform _playerTransform;
    private ThirdPersonController _controller;
    private Camera _mainCamera;
    private Quaternion _closedRot;
    private float _interactRadiusSqr;

    public bool IsCollected => _collected;

    private void Awake()
    {
        if (lid != null)
            _closedRot = lid.localRotation;
        // Squared once so Update compares without a square root; a radius of 2.5 gives 6.25.
        _interactRadiusSqr = interactRadius * interactRadius;
    }

    private void Start()
    {
        _controller = ThirdPersonController.Instance;
        if (_controller != null)
            _playerTransform = _controller.transform;

        _mainCamera = Camera.main;

        if (hintCanvas) hintCanvas.SetActive(false);
    }

    private void Update()
    {
        if (_collected) return;

        // Retries the controller lookup each frame until ThirdPersonController.Instance exists.
        if (_controller == null)
        {
            _controller = ThirdPersonController.Instance;
            if (_controller != null)
                _playerTransform = _controller.transform;
        }

        if (_playerTransform == null)
            return;

        // While player control is disabled, the hint is hidden and the key cannot be taken.
        if (_controller == null || !_controller.enabled)
        {
            if (hintCanvas && hintCanvas.activeSelf)
                hintCanvas.SetActive(false);
            return;
        }

        Vector3 delta = transform.position - _playerTransform.position;
        bool inRange = delta.sqrMagnitude <= _interactRadiusSqr;

        if (hintCanvas)
        {
            if (hintCanvas.activeSelf != inRange)
                hintCanvas.SetActive(inRange);

            if (inRange)
            {
                if (_mainCamera == null)
                    _mainCamera = Camera.main;

                if (_mainCamera != null)
                    hintCanvas.transform.LookAt(_mainCamera.transform);
            }
        }

        if (inRange && IsInteractPressedThisFrame())
            CollectKey();
    }

    private static bool IsInteractPressedThisFrame()
    {
        return MobileInputBridge.IsInteractPressedThisFrame();
    }

    private void CollectKey()
    {
        // The key is granted at once and the lid animation only follows it. _collected stops
        // Update from handling further presses.
        _collected = true;
        KeyStorage.HasKey = true;
        if (hintCanvas) hintCanvas.SetActive(false);

        StartCoroutine(OpenAnimation());
    }

    private IEnumerator OpenAnimation()
    {
        if (chestVFX) chestVFX.SetActive(false);

        if (lid == null) yield break;

        Quaternion startRot = lid.localRotation;
        // Rotates -110 degrees about the local X axis from wherever the lid is now, the same
        // offset MarkCollected applies to _closedRot.
        Quaternion endRot   = startRot * Quaternion.Euler(-110f, 0f, 0f);

        float elapsed = 0f;
        while (elapsed < lidDuration)
        {
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / lidDuration);
            // With the ease-out curve the lid covers most of its swing early: halfway through
            // lidDuration, t = 0.5 maps to 0.875.
            lid.localRotation = Quaternion.Lerp(startRot, endRot, EaseOutCubic(t));
            yield return null;
        }
        // Also covers a lidDuration of zero or less, where the loop never runs and the lid jumps
        // straight open.
        lid.localRotation = endRot;
    }

    /// <summary>
    /// Непосредственное применение сохранённого состояния сбора ключа.
    /// Используется визуально как восстановление без выдачи нового награды.
    /// </summary>
    public void MarkCollected()
    {
        _collected = true;
        ApplyCollectedVisual();
    }

    private void ApplyCollectedVisual()
    {
        if (hintCanvas) hintCanvas.SetActive(false);
        if (chestVFX) chestVFX.SetActive(false);
        // Built from the rotation captured in Awake, so the open pose is the same whatever the
        // lid's current rotation.
        if (lid != null)
            lid.localRotation = _closedRot * Quaternion.Euler(-110f, 0f, 0f);
    }

    private static float EaseOutCubic(float t) => 1f - Mathf.Pow(1f - t, 3f);

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position, interactRadius);
    }
}
