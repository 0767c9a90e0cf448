// Stand-in for Unity's Input System: Keyboard.current and Mouse.current, whose state the host sets each frame.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem.Controls
{
    /// <summary>
    /// Controls are plain fields the host writes between frames; wasPressedThisFrame is true only
    /// in the frame number of the press, and the keyboard offers only seven keys instead of Unity's
    /// full key set.
    /// </summary>
    public class ButtonControl
    {
        internal bool down;
        internal int pressedAt = -1;
        public bool isPressed => down;
        public bool wasPressedThisFrame => pressedAt == Time.frameCount;
        internal void Set(bool d)
        {
            if (d == down) return;
            down = d;
            if (d) pressedAt = Time.frameCount;
        }
        internal void Clear() { down = false; pressedAt = -1; }
    }

    public class KeyControl : ButtonControl { }

    public class Vector2Control
    {
        internal Vector2 v;
        public Vector2 ReadValue() => v;
    }
}

namespace UnityEngine.InputSystem
{
    public sealed class Keyboard
    {
        public static Keyboard current { get; } = new Keyboard();
        public KeyControl wKey { get; } = new KeyControl();
        public KeyControl aKey { get; } = new KeyControl();
        public KeyControl sKey { get; } = new KeyControl();
        public KeyControl dKey { get; } = new KeyControl();
        public KeyControl eKey { get; } = new KeyControl();
        public KeyControl rKey { get; } = new KeyControl();
        public KeyControl escapeKey { get; } = new KeyControl();

        KeyControl[] All => new[] { wKey, aKey, sKey, dKey, eKey, rKey, escapeKey };
        internal void Clear() { foreach (var k in All) k.Clear(); }

        // Host key names: the keys the game reads — w, a, s, d, e, r, escape (esc).
        internal static KeyControl ByName(string n) => n.Trim().ToLowerInvariant() switch
        {
            "w" => current.wKey, "a" => current.aKey, "s" => current.sKey, "d" => current.dKey,
            "e" => current.eKey, "r" => current.rKey, "escape" or "esc" => current.escapeKey, _ => null,
        };
    }

    public sealed class Mouse
    {
        public static Mouse current { get; } = new Mouse();
        public ButtonControl leftButton { get; } = new ButtonControl();
        public Vector2Control position { get; } = new Vector2Control { v = new Vector2(960, 540) };
        public Vector2Control delta { get; } = new Vector2Control();
        internal void Clear() { leftButton.Clear(); position.v = new Vector2(960, 540); delta.v = Vector2.zero; }
    }
}
