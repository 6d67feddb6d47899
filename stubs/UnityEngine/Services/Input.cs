// Stand-in for Unity's Input: keys, mouse and touches that the host sets; Down/Up states last one frame (Host.Tick calls EndFrame).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> sHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> sDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> sUp = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> sReleaseAtEnd = new HashSet<KeyCode>();
        private static readonly List<Touch> sTouches = new List<Touch>();
        private static Vector3 sMouse;
        private static Vector3 sMouseAtFrameStart;

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition => sMouse;
        public static int touchCount => sTouches.Count;
        public static Touch[] touches => sTouches.ToArray();
        public static bool anyKey => sHeld.Count > 0;
        public static bool anyKeyDown => sDown.Count > 0;

        public static bool GetKey(KeyCode key) => sHeld.Contains(key);
        public static bool GetKeyDown(KeyCode key) => sDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => sUp.Contains(key);
        public static bool GetKey(string name) => GetKey(KeyFromName(name));
        public static bool GetKeyDown(string name) => GetKeyDown(KeyFromName(name));
        public static bool GetKeyUp(string name) => GetKeyUp(KeyFromName(name));
        public static bool GetMouseButton(int button) => GetKey(MouseKey(button));
        public static bool GetMouseButtonDown(int button) => GetKeyDown(MouseKey(button));
        public static bool GetMouseButtonUp(int button) => GetKeyUp(MouseKey(button));

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= sTouches.Count) throw new ArgumentException("Index out of bounds.");
            return sTouches[index];
        }

        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        /// <summary>
        /// Axes step straight to -1, 0 or 1 with no smoothing, unlike Unity's GetAxis, so
        /// GetAxisRaw returns the same value. Mouse X and Mouse Y are the unscaled change in mouse
        /// position since the last EndFrame, and the scroll wheel is always 0.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A);
                case "Vertical": return Axis(KeyCode.UpArrow, KeyCode.W) - Axis(KeyCode.DownArrow, KeyCode.S);
                case "Mouse X": return sMouse.x - sMouseAtFrameStart.x;
                case "Mouse Y": return sMouse.y - sMouseAtFrameStart.y;
                case "Mouse ScrollWheel": return 0f;
                default: throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }

        /// <summary>
        /// PressKey through Clear have no counterpart in Unity's Input; they are how keys, mouse
        /// and touches get into this class.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            if (sHeld.Add(key)) sDown.Add(key);
            sReleaseAtEnd.Remove(key);
        }

        public static void ReleaseKey(KeyCode key)
        {
            if (sHeld.Remove(key)) sUp.Add(key);
            sReleaseAtEnd.Remove(key);
        }

        /// <summary>
        /// A tapped key stays held until the next EndFrame. For example, after TapKey(A),
        /// GetKeyDown(A) is true for this frame; EndFrame then releases A so GetKeyUp(A) is true
        /// for the next frame, and the following EndFrame clears it.
        /// </summary>
        public static void TapKey(KeyCode key)
        {
            PressKey(key);
            sReleaseAtEnd.Add(key);
        }

        public static void PressMouseButton(int button) => PressKey(MouseKey(button));
        public static void ReleaseMouseButton(int button) => ReleaseKey(MouseKey(button));
        public static void ClickMouseButton(int button) => TapKey(MouseKey(button));

        public static void SetMousePosition(Vector3 position)
        {
            sMouse = position;
        }

        public static void SetTouches(params Touch[] touches)
        {
            sTouches.Clear();
            if (touches != null) sTouches.AddRange(touches);
        }

        public static void EndFrame()
        {
            sDown.Clear();
            sUp.Clear();
            foreach (KeyCode key in sReleaseAtEnd)
            {
                if (sHeld.Remove(key)) sUp.Add(key);
            }
            sReleaseAtEnd.Clear();
            sTouches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < sTouches.Count; i++)
            {
                Touch t = sTouches[i];
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                sTouches[i] = t;
            }
            sMouseAtFrameStart = sMouse;
        }

        public static void Clear()
        {
            sHeld.Clear();
            sDown.Clear();
            sUp.Clear();
            sReleaseAtEnd.Clear();
            sTouches.Clear();
            sMouse = sMouseAtFrameStart = Vector3.zero;
        }

        private static float Axis(KeyCode a, KeyCode b) => sHeld.Contains(a) || sHeld.Contains(b) ? 1f : 0f;

        private static KeyCode MouseKey(int button)
        {
            if (button < 0 || button > 6) throw new ArgumentException("Invalid mouse button index.");
            return KeyCode.Mouse0 + button;
        }

        public static KeyCode KeyFromName(string name)
        {
            string n = (name ?? "").Trim().ToLowerInvariant();
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
            if (n.Length == 3 && n[0] == '[' && n[2] == ']' && n[1] >= '0' && n[1] <= '9') return KeyCode.Keypad0 + (n[1] - '0');
            if (n.StartsWith("mouse ") && int.TryParse(n.Substring(6), out int button)) return MouseKey(button);
            switch (n)
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "enter": return KeyCode.KeypadEnter;
            }
            if (n.Length > 0 && Enum.TryParse(n.Replace(" ", ""), true, out KeyCode key) && !char.IsDigit(n[0])) return key;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }
}
