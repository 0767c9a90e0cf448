/*
 * Runs a chest the player opens by walking up to it. Each frame Update checks the squared distance
 * to the player, shows and aims a world-space hint while in range, and calls OpenChest on the
 * interact press. OpenChest needs both the PlayerBattleEntity and ChestUI instances before it sets
 * _opened. It then starts the lid coroutine and passes the player and possibleSkills to
 * ChestUI.Open in the same frame. ResetChest and MarkOpened let outside code force the closed or
 * open pose from the lid rotation captured in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// MonoBehaviour сундука с навыком.
/// E-взаимодействие, анимация открытия крышки, вызов ChestUI.
/// </summary>
public class ChestInteractable : MonoBehaviour
{
    [Header("Interaction")]
    [SerializeField] private float interactRadius = 2.5f;

    [Header("Chest Contents")]
    [SerializeField] private List<SkillData> possibleSkills = new List<SkillData>();

    [Header("Hint")]
    [Tooltip("World-space Canvas с надписью '[E] Открыть'")]
    [SerializeField] private GameObject hintCanvas;

    [Header("Open FX")]
    [Tooltip("VFX-объект на сундуке — отключается при открытии")]
    [SerializeField] private GameObject chestVFX;
    [Tooltip("Transform крышки сундука")]
    [SerializeField] private Transform lid;
    [Tooltip("Длительность анимации крышки (с)")]
    [SerializeField] private float lidDuration = 0.4f;

    private bool _opened;
    private Transform _playerTransform;
    private ThirdPersonController _controller;
    private PlayerBattleEntity _player;
    private Camera _mainCamera;
    private Quaternion _closedRot;
    private float _interactRadiusSqr;

    /// <summary>true, если сундук уже был открыт в этой сессии.</summary>
    public bool IsOpened => _opened;

    private void Awake()
    {
        if (lid != null)
            _closedRot = lid.localRotation;
        // Squared once so distance checks need no square root; a radius of 2.5 gives 6.25.
        // Changing interactRadius after Awake does not update it, though the gizmo draws the live
        // radius.
        _interactRadiusSqr = interactRadius * interactRadius;
    }

    private void Start()
    {
        _controller = ThirdPersonController.Instance;
        if (_controller != null)
            _playerTransform = _controller.transform;

        _player = PlayerBattleEntity.Instance;
        _mainCamera = Camera.main;

        if (hintCanvas) hintCanvas.SetActive(false);
    }

    private void Update()
    {
        if (_opened) return;

        // The controller singleton may not exist yet at Start, so the lookup repeats every frame
        // until it is found. Until then the early return below skips all work.
        if (_controller == null)
        {
            _controller = ThirdPersonController.Instance;
            if (_controller != null)
                _playerTransform = _controller.transform;
        }

        if (_playerTransform == null)
            return;

        // While the controller is disabled the hint is hidden and the chest cannot be opened.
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
            // SetActive is called only when the state changes, not every frame.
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
            OpenChest();
    }

    private static bool IsInteractPressedThisFrame()
    {
        return MobileInputBridge.IsInteractPressedThisFrame();
    }

    private void OpenChest()
    {
        var player = _player ?? PlayerBattleEntity.Instance;
        // If either singleton is missing, the method returns before _opened is set. The chest
        // stays usable and the next press tries again.
        if (!player)
        {
            Debug.LogError("[ChestInteractable] PlayerBattleEntity не найден на сцене!");
            return;
        }

        _player = player;

        var ui = ChestUI.Instance;
        if (ui == null)
        {
            Debug.LogError("[ChestInteractable] ChestUI не найден на сцене!");
            return;
        }

        // Set before the animation and UI start, so Update ignores input from the next frame on.
        _opened = true;
        if (hintCanvas) hintCanvas.SetActive(false);

        // Запускаем анимацию параллельно с открытием UI
        StartCoroutine(OpenAnimation());

        ui.Open(player, possibleSkills);
    }

    private IEnumerator OpenAnimation()
    {
        // Отключаем VFX
        if (chestVFX) chestVFX.SetActive(false);

        if (lid == null) yield break;

        Quaternion startRot = lid.localRotation;
        // Поворачиваем крышку вверх (открывается назад)
        Quaternion endRot   = startRot * Quaternion.Euler(-110f, 0f, 0f);

        float elapsed = 0f;
        while (elapsed < lidDuration)
        {
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / lidDuration);
            // EaseOutCubic makes the lid move fast at first and slow near the end; at t = 0.5 it
            // returns 0.875.
            lid.localRotation = Quaternion.Lerp(startRot, endRot, EaseOutCubic(t));
            yield return null;
        }
        // Also covers a lidDuration of zero or less, where the loop never runs and the lid jumps
        // straight open.
        lid.localRotation = endRot;
    }

    /// <summary>Сбрасывает состояние сундука в исходное (для сброса сцены при смерти).</summary>
    public void ResetChest()
    {
        // Stops a running lid animation first; otherwise its next frame would overwrite the closed
        // rotation restored below.
        StopAllCoroutines();
        _opened = false;

        if (lid) lid.localRotation = _closedRot;
        if (chestVFX) chestVFX.SetActive(true);
        if (hintCanvas) hintCanvas.SetActive(false);
    }

    /// <summary>Помечает сундук как открытый без анимации (для активации при входе в комнату).</summary>
    public void MarkOpened()
    {
        _opened = true;
        if (hintCanvas) hintCanvas.SetActive(false);
        if (chestVFX) chestVFX.SetActive(false);
        // Uses the same -110 degree X offset as OpenAnimation but applies it to _closedRot, so the
        // result does not depend on where the lid currently is.
        if (lid != null)
            lid.localRotation = _closedRot * Quaternion.Euler(-110f, 0f, 0f);
    }

    private static float EaseOutCubic(float t) => 1f - Mathf.Pow(1f - t, 3f);

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, interactRadius);
    }
}
