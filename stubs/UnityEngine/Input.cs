// Stand-in for the Unity engine's input and screen: buttons, axes, keys, the mouse and touches.
// The host and the tests set them through the stand-in-only setters; a press or release is seen
// on the next frame only, as the engine's down and up flags are.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Escape }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Screen
    {
        public static int width = 960, height = 544;
    }

    public static class Input
    {
        private static Dictionary<string, bool> held = new Dictionary<string, bool>();
        private static Dictionary<string, int> downFrame = new Dictionary<string, int>(), upFrame = new Dictionary<string, int>();
        private static Dictionary<string, float> axes = new Dictionary<string, float>();
        private static Dictionary<KeyCode, int> keyUpFrame = new Dictionary<KeyCode, int>();
        private static int mouseUpFrame = -1;
        public static Vector3 mousePosition;
        public static Touch[] touches = new Touch[0];

        public static bool GetButton(string name) { bool v; return held.TryGetValue(name, out v) && v; }
        public static bool GetButtonDown(string name) { return Seen(downFrame, name); }
        public static bool GetButtonUp(string name) { return Seen(upFrame, name); }
        public static float GetAxisRaw(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0; }
        public static bool GetKeyUp(KeyCode key) { int f; return keyUpFrame.TryGetValue(key, out f) && f == Time.frameCount; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUpFrame == Time.frameCount; }

        private static bool Seen(Dictionary<string, int> frames, string name) { int f; return frames.TryGetValue(name, out f) && f == Time.frameCount; }

        /// <summary>Stand-in only: presses or releases a button.</summary>
        public static void SetButton(string name, bool down)
        {
            if (down != GetButton(name)) (down ? downFrame : upFrame)[name] = Time.frameCount + 1;
            held[name] = down;
        }
        /// <summary>Stand-in only: sets an axis.</summary>
        public static void SetAxis(string name, float value) { axes[name] = value; }
        /// <summary>Stand-in only: a key pressed and released.</summary>
        public static void ReleaseKey(KeyCode key) { keyUpFrame[key] = Time.frameCount + 1; }
        /// <summary>Stand-in only: the left button released at a point (bottom-left origin).</summary>
        public static void Click(float x, float y)
        {
            mousePosition = new Vector3(x, y, 0);
            mouseUpFrame = Time.frameCount + 1;
        }

        internal static void Reset()
        {
            held.Clear(); downFrame.Clear(); upFrame.Clear(); axes.Clear(); keyUpFrame.Clear();
            mouseUpFrame = -1; mousePosition = Vector3.zero; touches = new Touch[0];
        }
    }
}
