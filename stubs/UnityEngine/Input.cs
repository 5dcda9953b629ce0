// Stand-in for UnityEngine.Input, Touch and Screen: state set by the host through Engine.SetMouse/SetKey/SetTouches.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static Vector3 mouse;
        internal static readonly bool[] mouseButtons = new bool[3];
        internal static readonly bool[] mouseDown = new bool[3];
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static Touch[] touchList = new Touch[0];
        public static Vector3 mousePosition { get { return mouse; } }
        public static int touchCount { get { return touchList.Length; } }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchList.Length)
                throw new ArgumentException("Index out of bounds.");
            return touchList[index];
        }

        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && mouseButtons[button]; }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && mouseDown[button]; }
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        /// <summary>
        /// Only the left button is fed from the host, so buttons 1 and 2 always read as up here,
        /// unlike Unity, which reports the right and middle buttons too.
        /// </summary>
        internal static void SetMouse(Vector3 position, bool leftDown)
        {
            mouse = position;
            if (leftDown && !mouseButtons[0])
                mouseDown[0] = true;
            mouseButtons[0] = leftDown;
        }

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                if (keys.Add(key))
                    keysDown.Add(key);
            }
            else
                keys.Remove(key);
        }

        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++)
                mouseDown[i] = false;
            keysDown.Clear();
        }

        internal static void Reset()
        {
            mouse = Vector3.zero;
            for (int i = 0; i < 3; i++)
                mouseButtons[i] = false;
            keys.Clear();
            EndFrame();
            touchList = new Touch[0];
        }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase
    {
        Began,
        Moved
    }

    public static class Screen
    {
        /// <summary>
        /// Screen size is a fixed 1280 by 720 unless the host sets it, unlike Unity, where width
        /// and height are read-only and report the real window size.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Clear = 12,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }
}
