// Stand-in for UnityEngine.Input, KeyCode, Touch and TouchPhase (engine input; the host sets it through StandIn).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Input state set by the host (StandIn.SetKey, SetAxis, SetMouse, SetMouseButton, SetTouches).
    /// A "Down"/"Up" is true during the one frame that follows the change.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly bool[] buttons = new bool[3];
        private static readonly bool[] buttonsDown = new bool[3];
        private static readonly bool[] buttonsUp = new bool[3];
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static Touch[] touchList = new Touch[0];
        private static readonly Gyroscope gyroscope = new Gyroscope();

        public static Vector3 mousePosition { get; internal set; }

        public static int touchCount => touchList.Length;

        public static Gyroscope gyro => gyroscope;

        public static Touch GetTouch(int index) => touchList[index];

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        /// <summary>
        /// An axis name that was never set gives 0 here; Unity throws an ArgumentException for an
        /// axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;

        /// <summary>
        /// Gives the same value as GetAxis; in Unity, GetAxis is smoothed for keyboard and joystick
        /// input and only GetAxisRaw is not.
        /// </summary>
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        public static bool GetMouseButton(int button) => buttons[button];

        public static bool GetMouseButtonDown(int button) => buttonsDown[button];

        public static bool GetMouseButtonUp(int button) => buttonsUp[button];

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down && keys.Add(key))
            {
                keysDown.Add(key);
            }
            else if (!down)
            {
                keys.Remove(key);
            }
        }

        internal static void SetAxis(string axisName, float value) => axes[axisName] = value;

        internal static void SetMouseButton(int button, bool down)
        {
            if (buttons[button] != down)
            {
                buttons[button] = down;
                (down ? buttonsDown : buttonsUp)[button] = true;
            }
        }

        internal static void SetTouches(Touch[] touches) => touchList = touches ?? new Touch[0];

        internal static void EndFrame()
        {
            keysDown.Clear();
            for (int i = 0; i < 3; i++)
            {
                buttonsDown[i] = buttonsUp[i] = false;
            }
        }

        internal static void Reset()
        {
            keys.Clear();
            EndFrame();
            for (int i = 0; i < 3; i++)
            {
                buttons[i] = false;
            }
            axes.Clear();
            touchList = new Touch[0];
            mousePosition = Vector3.zero;
            gyroscope.enabled = false;
            gyroscope.attitude = Quaternion.identity;
        }
    }

    /// <summary>Key codes the game reads (engine numbering).</summary>
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        A = 97,
        D = 100,
        S = 115,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }

    /// <summary>One finger on the screen, as the host describes it.</summary>
    public struct Touch
    {

        public Vector2 position { get; set; }

        public Vector2 deltaPosition { get; set; }

        public TouchPhase phase { get; set; }
    }

    /// <summary>Stage of a touch.</summary>
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }
}
