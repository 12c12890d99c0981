// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent, GUILayoutOption, TextAnchor):
// nothing is drawn and nothing is clicked; controls give back their current value.
namespace UnityEngine
{
    public enum TextAnchor { UpperRight = 2, LowerLeft = 6 }

    public sealed class GUILayoutOption { }

    public static class GUI
    {

        public static bool Button(Rect position, string text) => false;
        public static void Label(Rect position, string text) { }
        public static string TextField(Rect position, string text) => text;
        public static string TextField(Rect position, string text, int maxLength) => text;
        public static bool Toggle(Rect position, bool value, string text) => value;
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) => value;
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) => false;
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(Texture image, params GUILayoutOption[] options) { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
    }
}
