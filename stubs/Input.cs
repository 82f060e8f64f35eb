// Stand-in for the Unity engine: the old Input class and the Input System, both reading the one
// keyboard and mouse that the host plays.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    /// <summary>
    /// Only these key codes exist here, far fewer than in Unity. Map turns each into the Input
    /// System key of the same name, and Alpha1 and Alpha2 into Digit1 and Digit2.
    /// </summary>
    public enum KeyCode { None, Space, Escape, E, Alpha1, Alpha2, UpArrow, DownArrow, LeftArrow, RightArrow }

    public static class Input
    {
        static readonly HashSet<Key> held = new HashSet<Key>(), down = new HashSet<Key>(), up = new HashSet<Key>();
        static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        internal static Vector2 mouseDelta, mousePosition;

        static Key Map(KeyCode k) => k switch
        {
            KeyCode.Alpha1 => Key.Digit1,
            KeyCode.Alpha2 => Key.Digit2,
            _ => Enum.Parse<Key>(k.ToString())
        };

        public static bool GetKey(KeyCode key) => held.Contains(Map(key));
        public static bool GetKeyDown(KeyCode key) => down.Contains(Map(key));
        public static bool GetMouseButton(int button) => mouseHeld[button];
        public static bool GetMouseButtonDown(int button) => mouseDown[button];

        internal static bool Held(Key k) => held.Contains(k);
        internal static bool Down(Key k) => down.Contains(k);
        internal static bool Up(Key k) => up.Contains(k);
        internal static bool MouseHeld(int b) => mouseHeld[b];
        internal static bool MouseDown(int b) => mouseDown[b];
        internal static bool MouseUp(int b) => mouseUp[b];

        internal static void Set(Key k, bool pressed)
        {
            if (pressed && held.Add(k)) down.Add(k);
            if (!pressed && held.Remove(k)) up.Add(k);
        }

        internal static void SetMouse(int b, bool pressed)
        {
            if (pressed && !mouseHeld[b]) mouseDown[b] = true;
            if (!pressed && mouseHeld[b]) mouseUp[b] = true;
            mouseHeld[b] = pressed;
        }

        internal static void EndFrame()
        {
            down.Clear(); up.Clear();
            Array.Clear(mouseDown); Array.Clear(mouseUp);
            mouseDelta = Vector2.zero;
        }

        internal static void Reset()
        {
            EndFrame();
            held.Clear(); Array.Clear(mouseHeld);
            mousePosition = new Vector2(Screen.width / 2f, Screen.height / 2f);
        }
    }
}

namespace UnityEngine.InputSystem
{
    public enum Key { None, Space, Enter, Escape, A, C, D, E, Q, S, W, Digit1, Digit2, UpArrow, DownArrow, LeftArrow, RightArrow }

    public class ButtonControl
    {
        readonly Func<bool> held, down, up;
        internal ButtonControl(Func<bool> held, Func<bool> down, Func<bool> up) { this.held = held; this.down = down; this.up = up; }
        public bool isPressed => held();
        public bool wasPressedThisFrame => down();
        public bool wasReleasedThisFrame => up();
    }

    public class KeyControl : ButtonControl
    {
        internal KeyControl(Key k) : base(() => Input.Held(k), () => Input.Down(k), () => Input.Up(k)) { }
    }

    public class AxisControl
    {
        readonly Func<float> read;
        internal AxisControl(Func<float> read) { this.read = read; }
        public float ReadValue() => read();
    }

    public class Vector2Control
    {
        readonly Func<Vector2> read;
        internal Vector2Control(Func<Vector2> read) { this.read = read; }
        public Vector2 ReadValue() => read();
        public AxisControl x => new AxisControl(() => read().x);
        public AxisControl y => new AxisControl(() => read().y);
    }

    public class Keyboard
    {
        /// <summary>
        /// Never null here, unlike the Input System, where Keyboard.current and Mouse.current are
        /// null when no such device is connected.
        /// </summary>
        public static Keyboard current { get; } = new Keyboard();
        public KeyControl this[Key key] => new KeyControl(key);
        public KeyControl spaceKey => this[Key.Space];
        public KeyControl enterKey => this[Key.Enter];
        public KeyControl wKey => this[Key.W];
        public KeyControl aKey => this[Key.A];
        public KeyControl sKey => this[Key.S];
        public KeyControl dKey => this[Key.D];
        public KeyControl cKey => this[Key.C];
        public KeyControl leftArrowKey => this[Key.LeftArrow];
        public KeyControl rightArrowKey => this[Key.RightArrow];
    }

    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();
        public ButtonControl leftButton { get; } = Button(0);
        public ButtonControl rightButton { get; } = Button(1);
        public Vector2Control delta { get; } = new Vector2Control(() => Input.mouseDelta);
        public Vector2Control position { get; } = new Vector2Control(() => Input.mousePosition);
        static ButtonControl Button(int b) => new ButtonControl(() => Input.MouseHeld(b), () => Input.MouseDown(b), () => Input.MouseUp(b));
    }
}
