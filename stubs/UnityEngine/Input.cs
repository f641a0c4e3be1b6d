// Stand-in for the Unity engine (not the real engine): Input (fed by EngineHost), KeyCode, Cursor, CursorLockMode, Screen, GUI and Event.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftShift = 304,
        Mouse0 = 323
    }

    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static Vector3 hostMouse = centre;
        internal static float pendingScroll;
        static readonly List<KeyCode> queued = new List<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static Vector2 scroll;

        static Vector3 centre => new Vector3(Screen.width / 2f, Screen.height / 2f, 0);

        internal static void press(KeyCode key) => queued.Add(key);

        // Queued presses of one key are taken one per two frames (down on one frame, up on the next, then the next press).
        internal static void step()
        {
            up.Clear();
            up.UnionWith(down);
            down.Clear();
            for (int i = 0; i < queued.Count;)
            {
                if (up.Contains(queued[i]) || down.Contains(queued[i])) { i++; continue; }
                down.Add(queued[i]);
                queued.RemoveAt(i);
            }
            scroll = new Vector2(0, pendingScroll);
            pendingScroll = 0;
        }

        internal static void reset()
        {
            axes.Clear();
            queued.Clear();
            down.Clear();
            up.Clear();
            scroll = new Vector2(0, 0);
            pendingScroll = 0;
            hostMouse = centre;
        }

        /// <summary>A KeyCode name, case-insensitive and ignoring spaces ("e", "space", "left shift"); a digit is AlphaN.</summary>
        internal static KeyCode parse(string name)
        {
            string s = name.Replace(" ", "");
            if (s.Length == 1 && char.IsDigit(s[0])) return KeyCode.Alpha0 + (s[0] - '0');
            if (s.Length > 0 && char.IsLetter(s[0]) && Enum.TryParse(s, true, out KeyCode key)) return key;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetKeyUp(string name) => GetKeyUp(parse(name));
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static Vector3 mousePosition => Cursor.lockState == CursorLockMode.Locked ? centre : hostMouse;
        public static Vector2 mouseScrollDelta => scroll;
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 in this stub, unlike Unity, where Screen.width and Screen.height
        /// give the current window size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public static class GUI
    {
        /// <summary>
        /// Draws nothing in this stub, unlike Unity, where GUI.Box draws a box during OnGUI.
        /// </summary>
        public static void Box(Rect position, string text) { }
    }

    public sealed class Event
    {
        /// <summary>GUI coordinates: y runs down from the top of the screen.</summary>
        public Vector2 mousePosition { get; set; }
        public static Event current
        {
            get { Vector3 m = Input.mousePosition; return new Event { mousePosition = new Vector2(m.x, Screen.height - m.y) }; }
        }
    }
}
