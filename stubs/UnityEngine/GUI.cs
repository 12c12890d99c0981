// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent, GUILayoutOption, TextAnchor):
// nothing is drawn; controls give back their current value unless the host's GUI input (GUI.Simulated*) answers them.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperRight = 2, LowerLeft = 6 }

    public sealed class GUILayoutOption { }

    public static class GUI
    {
        /// <summary>Button texts the host presses: the next frame's first Button (GUI or GUILayout) of that text answers true.</summary>
        public static readonly List<string> SimulatedPresses = new List<string>();

        /// <summary>Text typed into the next frame's TextField number n (0 the first one the frame draws).</summary>
        public static readonly Dictionary<int, string> SimulatedTexts = new Dictionary<int, string>();

        /// <summary>Toggles flipped in the next frame, by number (0 the first one the frame draws). All three are emptied at the end of each frame.</summary>
        public static readonly HashSet<int> SimulatedToggles = new HashSet<int>();

        private static int textFields, toggles;

        public static bool Button(Rect position, string text) => SimulatedPresses.Remove(text);
        public static void Label(Rect position, string text) { }
        public static string TextField(Rect position, string text) => SimulatedTexts.TryGetValue(textFields++, out string typed) ? typed : text;
        public static string TextField(Rect position, string text, int maxLength)
        {
            string s = TextField(position, text);
            return s != null && s.Length > maxLength ? s.Substring(0, maxLength) : s;
        }
        public static bool Toggle(Rect position, bool value, string text) => SimulatedToggles.Contains(toggles++) ? !value : value;
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) => value;

        /// <summary>The frame's GUI input is over when the frame ends.</summary>
        internal static void EndFrame()
        {
            SimulatedPresses.Clear();
            SimulatedTexts.Clear();
            SimulatedToggles.Clear();
            textFields = toggles = 0;
        }
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) => GUI.Button(default, text);
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(Texture image, params GUILayoutOption[] options) { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
    }
}
