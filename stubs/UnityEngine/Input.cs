// Stand-in for UnityEngine's Input, Touch, KeyCode, Screen and iPhoneSettings: no device here, so nothing is pressed,
// touched or tilted unless a host sets it (Input.SimulatedTouches, SimulatedKeys..., acceleration, deviceOrientation).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Ended = 3, Canceled = 4 }

    public enum DeviceOrientation { Unknown = 0, FaceUp = 5, FaceDown = 6 }

    public enum KeyCode
    {
        Escape = 27, Space = 32, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, A = 97, B = 98
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        /// <summary>Touches the host presents this frame (none by default).</summary>
        public static readonly List<Touch> SimulatedTouches = new List<Touch>();

        /// <summary>Keys the host holds, pressed this frame, released this frame (the last two are emptied at the end of each frame).</summary>
        public static readonly HashSet<KeyCode> SimulatedKeys = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> SimulatedKeysDown = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> SimulatedKeysUp = new HashSet<KeyCode>();

        /// <summary>Axis values by name (0 unless set).</summary>
        public static readonly Dictionary<string, float> SimulatedAxes = new Dictionary<string, float>();

        public static Vector3 acceleration = new Vector3(0f, 0f, -1f);
        public static DeviceOrientation deviceOrientation = DeviceOrientation.Unknown;

        public static int touchCount => SimulatedTouches.Count;
        public static Touch[] touches => SimulatedTouches.ToArray();
        public static Touch GetTouch(int index) => SimulatedTouches[index];

        public static bool GetKey(KeyCode key) => SimulatedKeys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => SimulatedKeysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => SimulatedKeysUp.Contains(key);
        public static float GetAxis(string axisName) => SimulatedAxes.TryGetValue(axisName, out float v) ? v : 0f;

        /// <summary>Keys pressed or released "this frame" are over when the frame ends.</summary>
        internal static void EndFrame()
        {
            SimulatedKeysDown.Clear();
            SimulatedKeysUp.Clear();
        }

        internal static void Reset()
        {
            SimulatedTouches.Clear();
            SimulatedKeys.Clear();
            SimulatedKeysDown.Clear();
            SimulatedKeysUp.Clear();
            SimulatedAxes.Clear();
            acceleration = new Vector3(0f, 0f, -1f);
            deviceOrientation = DeviceOrientation.Unknown;
        }
    }

    /// <summary>The display: 960x640 unless a host sets another size.</summary>
    public static class Screen
    {
        public static int width = 960;
        public static int height = 640;

        internal static void Reset()
        {
            width = 960;
            height = 640;
        }
    }

    public enum iPhoneNetworkReachability { NotReachable = 0, ReachableViaWiFiNetwork = 2 }

    public static class iPhoneSettings
    {
        /// <summary>Reachable over a local network unless a host says otherwise.</summary>
        public static iPhoneNetworkReachability internetReachability = iPhoneNetworkReachability.ReachableViaWiFiNetwork;
    }
}

namespace UnityEngine
{
    public enum TouchScreenKeyboardType { Default = 0 }

    /// <summary>The on-screen keyboard: holds the text; a host types by setting text and done (or wasCanceled) on <see cref="Last"/>.</summary>
    public class TouchScreenKeyboard
    {
        public string text;
        public bool active;
        public bool done;
        public bool wasCanceled;
        public TouchScreenKeyboardType type;
        public bool secure;

        /// <summary>The keyboard opened last (null before any).</summary>
        public static TouchScreenKeyboard Last { get; private set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure)
        {
            Last = new TouchScreenKeyboard { text = text, active = true, type = keyboardType, secure = secure };
            return Last;
        }

        internal static void Reset() => Last = null;
    }
}
