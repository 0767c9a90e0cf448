using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Управление игроком от третьего лица: ходьба (WASD / сенсорная зона) относительно взгляда
/// и поворот по горизонтали (мышь / сенсорная зона). Выключенный контроллер ничего не делает.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class ThirdPersonController : MonoBehaviour
{
    [Header("Movement")]
    [Tooltip("Скорость ходьбы (м/с)")]
    public float moveSpeed = 4f;

    [Header("Look")]
    [Tooltip("Градусов поворота на пиксель смещения мыши / пальца")]
    public float lookSensitivity = 0.1f;

    public static ThirdPersonController Instance { get; private set; }

    private CharacterController _characterController;
    private Animator _animator;
    private Vector2 _moveInput;
    private Vector2 _lookInput;

    private void Awake()
    {
        Instance = this;
        _characterController = GetComponent<CharacterController>();
        _animator = GetComponentInChildren<Animator>();
    }

    private void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    private void OnDisable()
    {
        ClearMoveInput();
        ClearLookInput();
    }

    // ─── Ввод от сенсорных зон ───────────────────────────────────────────────

    public void SetMoveInput(Vector2 input) => _moveInput = input;
    /// <summary>Дельта поворота за кадр — расходуется в ближайшем Update.</summary>
    public void SetLookInput(Vector2 delta) => _lookInput += delta;
    public void ClearMoveInput() => _moveInput = Vector2.zero;
    public void ClearLookInput() => _lookInput = Vector2.zero;

    /// <summary>Задаёт поворот игрока по горизонтали (при загрузке сохранения).</summary>
    public void SetYaw(float yaw)
    {
        transform.rotation = Quaternion.Euler(0f, yaw, 0f);
    }

    private void Update()
    {
        var keyboard = Keyboard.current;
        var mouse = Mouse.current;

        // Движение: сенсорная зона + WASD
        Vector2 move = _moveInput;
        if (keyboard != null)
        {
            if (keyboard.wKey.isPressed) move.y += 1f;
            if (keyboard.sKey.isPressed) move.y -= 1f;
            if (keyboard.dKey.isPressed) move.x += 1f;
            if (keyboard.aKey.isPressed) move.x -= 1f;
        }
        move = Vector2.ClampMagnitude(move, 1f);

        // Поворот: дельта мыши + дельта сенсорной зоны за этот кадр
        float lookX = _lookInput.x;
        if (mouse != null) lookX += mouse.delta.ReadValue().x;
        _lookInput = Vector2.zero;
        if (lookX != 0f)
            SetYaw(transform.eulerAngles.y + lookX * lookSensitivity);

        Vector3 dir = transform.forward * move.y + transform.right * move.x;
        _characterController.Move(dir * moveSpeed * Time.deltaTime);

        if (_animator != null)
        {
            _animator.SetBool("hasInput", move != Vector2.zero);
            _animator.SetFloat("moveX", move.x);
            _animator.SetFloat("moveY", move.y);
        }
    }
}
