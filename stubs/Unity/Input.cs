// Stand-in for Unity's engine (UnityEngine.Input and KeyCode): the host sets the keys, buttons and
// mouse position for the next frame; presses and releases last that one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only three key codes exist here, unlike Unity's KeyCode, which names every key on the
    /// keyboard and mouse.
    /// </summary>
    public enum KeyCode { None, M, R }

    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly bool[] buttonsDown = new bool[3], buttonsHeld = new bool[3], buttonsUp = new bool[3];

        /// <summary>Screen pixels, (0, 0) at the bottom left.</summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetMouseButtonDown(int button) => buttonsDown[button];
        public static bool GetMouseButton(int button) => buttonsHeld[button];
        public static bool GetMouseButtonUp(int button) => buttonsUp[button];

        public static void PressKey(KeyCode key) => keysDown.Add(key);

        public static void PressMouseButton(int button) => buttonsDown[button] = buttonsHeld[button] = true;

        public static void ReleaseMouseButton(int button)
        {
            buttonsHeld[button] = false;
            buttonsUp[button] = true;
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
            buttonsDown[0] = buttonsDown[1] = buttonsDown[2] = false;
            buttonsUp[0] = buttonsUp[1] = buttonsUp[2] = false;
        }

        internal static void Reset()
        {
            EndFrame();
            buttonsHeld[0] = buttonsHeld[1] = buttonsHeld[2] = false;
            mousePosition = Vector3.zero;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
        public static void LogError(object message) => System.Console.Error.WriteLine(message);
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class SerializeField : System.Attribute { }

    public class PropertyAttribute : System.Attribute { }

    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    public class RangeAttribute : PropertyAttribute
    {
        /// <summary>
        /// The limits are dropped here, unlike Unity's RangeAttribute, which keeps them in its min
        /// and max fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }
}

namespace UnityEngine.Assertions { }
