// Stand-in for Unity's Input System: Keyboard.current and Mouse.current, whose state the host sets each frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        internal bool down;
        internal int pressedAt = -1, releasedAt = -1;
        public bool isPressed => down;
        public bool wasPressedThisFrame => pressedAt == Time.frameCount;
        public bool wasReleasedThisFrame => releasedAt == Time.frameCount;
        public float ReadValue() => down ? 1f : 0f;
        internal void Set(bool d)
        {
            if (d == down) return;
            down = d;
            if (d) pressedAt = Time.frameCount; else releasedAt = Time.frameCount;
        }
        internal void Clear() { down = false; pressedAt = releasedAt = -1; }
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
    public enum Key
    {
        None, Space, Enter, Tab, Escape, LeftShift,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
    }

    public sealed class Keyboard
    {
        public static Keyboard current { get; } = new Keyboard();
        readonly Dictionary<Key, KeyControl> _k = Enum.GetValues<Key>().ToDictionary(k => k, k => new KeyControl());
        public KeyControl this[Key key] => _k[key];
        public KeyControl aKey => _k[Key.A]; public KeyControl bKey => _k[Key.B]; public KeyControl cKey => _k[Key.C]; public KeyControl dKey => _k[Key.D];
        public KeyControl eKey => _k[Key.E]; public KeyControl fKey => _k[Key.F]; public KeyControl gKey => _k[Key.G]; public KeyControl hKey => _k[Key.H];
        public KeyControl iKey => _k[Key.I]; public KeyControl jKey => _k[Key.J]; public KeyControl kKey => _k[Key.K]; public KeyControl lKey => _k[Key.L];
        public KeyControl mKey => _k[Key.M]; public KeyControl nKey => _k[Key.N]; public KeyControl oKey => _k[Key.O]; public KeyControl pKey => _k[Key.P];
        public KeyControl qKey => _k[Key.Q]; public KeyControl rKey => _k[Key.R]; public KeyControl sKey => _k[Key.S]; public KeyControl tKey => _k[Key.T];
        public KeyControl uKey => _k[Key.U]; public KeyControl vKey => _k[Key.V]; public KeyControl wKey => _k[Key.W]; public KeyControl xKey => _k[Key.X];
        public KeyControl yKey => _k[Key.Y]; public KeyControl zKey => _k[Key.Z];
        public KeyControl spaceKey => _k[Key.Space]; public KeyControl enterKey => _k[Key.Enter]; public KeyControl tabKey => _k[Key.Tab];
        public KeyControl escapeKey => _k[Key.Escape]; public KeyControl leftShiftKey => _k[Key.LeftShift];

        internal void Clear() { foreach (var k in _k.Values) k.Clear(); }

        // Host key names: a..z, 0..9, escape (esc), space, enter (return), tab, shift.
        internal static KeyControl ByName(string n)
        {
            n = n.Trim().ToLowerInvariant() switch { "esc" => "escape", "return" => "enter", "shift" => "leftshift", var s => s };
            if (n.Length == 1 && char.IsDigit(n[0])) n = "digit" + n;
            return n.Length > 0 && char.IsLetter(n[0]) && Enum.TryParse<Key>(n, true, out var k) && k != Key.None ? current._k[k] : null;
        }
    }

    public sealed class Mouse
    {
        public static Mouse current { get; } = new Mouse();
        public ButtonControl leftButton { get; } = new ButtonControl();
        public ButtonControl rightButton { get; } = new ButtonControl();
        public Vector2Control position { get; } = new Vector2Control { v = new Vector2(960, 540) };
        public Vector2Control delta { get; } = new Vector2Control();
        internal void Clear() { leftButton.Clear(); rightButton.Clear(); position.v = new Vector2(960, 540); delta.v = Vector2.zero; }
    }
}
