// Stand-in for the Unity engine, not the engine: input as the host feeds it, frame by frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow
    }

    public static class Input {
        private static readonly List<Touch> touchList = new List<Touch>();
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly bool[] buttons = new bool[3], buttonsDown = new bool[3], buttonsUp = new bool[3];
        private static float mouseX, mouseY;
        // Where the pointer went down (GUI coordinates), for the GUI's hit tests.
        internal static Vector2 pressPosition;

        public static int touchCount { get { return touchList.Count; } }
        public static Touch GetTouch(int index) { return touchList[index]; }
        public static Vector3 acceleration { get; private set; } = new Vector3(0, 0, -1);
        public static Vector3 mousePosition { get; private set; }
        public static string inputString { get; private set; } = string.Empty;

        /// <summary>
        /// Any axis name other than Mouse X and Mouse Y gives 0 in this stub, including Horizontal
        /// and Vertical. Unity's default input settings define those two, and Unity reads them from
        /// the keyboard or a joystick.
        /// </summary>
        public static float GetAxis(string axisName) {
            if (axisName == "Mouse X") return mouseX;
            if (axisName == "Mouse Y") return mouseY;
            return 0f;
        }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return buttonsDown[button]; }
        public static bool GetMouseButtonUp(int button) { return buttonsUp[button]; }

        // The host's side: what is held, moved, pressed or typed in the next frame.
        public static void SetTouches(params Touch[] current) {
            touchList.Clear();
            touchList.AddRange(current);
            foreach (Touch t in current)
                if (t.phase == TouchPhase.Began) pressPosition = Gui(t.position);
        }
        public static void SetMouse(Vector2 position, int button, bool down) {
            mousePosition = position;
            if (button < 0) return;
            if (down) { buttonsDown[button] = !buttons[button]; pressPosition = Gui(position); }
            else buttonsUp[button] = buttons[button];
            buttons[button] = down;
        }
        public static void MoveMouse(float deltaX, float deltaY) { mouseX = deltaX; mouseY = deltaY; }
        public static void PressKey(KeyCode key) { keysDown.Add(key); }
        public static void Type(string text) { inputString += text; }
        public static void Tilt(Vector3 value) { acceleration = value; }

        // A screen position (origin bottom left) in GUI coordinates (origin top left).
        private static Vector2 Gui(Vector2 p) { return new Vector2(p.x, Screen.height - p.y); }
        // The pointer released in this frame, in GUI coordinates, if any.
        internal static bool Released(out Vector2 at, out Vector2 from) {
            from = pressPosition;
            foreach (Touch t in touchList)
                if (t.phase == TouchPhase.Ended) { at = Gui(t.position); return true; }
            at = Gui(mousePosition);
            return buttonsUp[0];
        }
        // The pointer held down in this frame, in GUI coordinates.
        internal static bool Held(out Vector2 at) {
            foreach (Touch t in touchList)
                if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled) { at = Gui(t.position); return true; }
            at = Gui(mousePosition);
            return buttons[0];
        }

        internal static void EndFrame() {
            keysDown.Clear();
            for (int i = 0; i < 3; i++) buttonsDown[i] = buttonsUp[i] = false;
            mouseX = mouseY = 0;
            inputString = string.Empty;
            for (int i = touchList.Count - 1; i >= 0; i--) {
                Touch t = touchList[i];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) { touchList.RemoveAt(i); continue; }
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                touchList[i] = t;
            }
        }
        internal static void Clear() {
            touchList.Clear();
            EndFrame();
            for (int i = 0; i < 3; i++) buttons[i] = false;
            acceleration = new Vector3(0, 0, -1);
            mousePosition = Vector3.zero;
        }
    }
}
