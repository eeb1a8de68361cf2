// Stand-in for Unity's immediate-mode GUI (UnityEngine): GUI, GUILayout, GUILayoutOption, GUIContent,
// GUIStyle, GUIStyleState, GUISkin. Nothing is drawn and no control is ever pressed; styles and
// colours are held as set.
using System;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text;

        public GUIContent() : this("") { }

        public GUIContent(string text) { this.text = text ?? ""; }
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            font = other.font;
            fontSize = other.fontSize;
            wordWrap = other.wordWrap;
            normal.background = other.normal.background;
            normal.textColor = other.normal.textColor;
        }

        public Font font { get; set; }
        public int fontSize { get; set; }
        public bool wordWrap { get; set; }
        public GUIStyleState normal { get; } = new GUIStyleState();

        // Plain estimate: one line per newline, more when wrapping at half a line height per character.
        public float CalcHeight(GUIContent content, float width)
        {
            float lineHeight = fontSize > 0 ? fontSize : 16f;
            string text = content != null ? content.text : "";
            int lines = 0;
            foreach (string line in text.Split('\n'))
            {
                int wrapped = 1;
                if (wordWrap && width > 0f)
                    wrapped = Math.Max(1, (int)Math.Ceiling(line.Length * lineHeight * 0.5f / width));
                lines += wrapped;
            }
            return lines * lineHeight;
        }
    }

    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle box { get; set; } = new GUIStyle();
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle button { get; set; } = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
        internal readonly string type;
        internal readonly object value;

        internal GUILayoutOption(string type, object value) { this.type = type; this.value = value; }
    }

    public class GUI
    {
        private static GUISkin s_Skin;

        public static GUISkin skin
        {
            get { if (s_Skin == null) s_Skin = ScriptableObject.CreateInstance<GUISkin>(); return s_Skin; }
            set { s_Skin = value; }
        }

        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static bool Button(Rect position, string text) { return false; }
    }

    public class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
        public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption("MinWidth", minWidth); }
        public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption("MinHeight", minHeight); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption("ExpandWidth", expand); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption("ExpandHeight", expand); }

        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void Box(string text, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return false; }

        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }

        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }

        public static void BeginArea(Rect screenRect, GUIContent content) { }
        public static void BeginArea(Rect screenRect, GUIContent content, GUIStyle style) { }
        public static void EndArea() { }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
    }
}
