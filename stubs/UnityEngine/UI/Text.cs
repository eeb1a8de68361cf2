// Stand-in for Unity's Text (UnityEngine.UI): holds the string and its settings; the preferred size is a
// rough estimate (half the font size per character, one font size per line). Nothing is drawn.
using System;
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic, ILayoutElement
    {
        private static readonly Regex s_RichTextTag = new Regex("<[^>]*>");

        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] private HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? string.Empty;
                if (m_Text == newText)
                    return;
                m_Text = newText;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set
            {
                if (m_FontSize == value)
                    return;
                m_FontSize = value;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set
            {
                if (m_Alignment == value)
                    return;
                m_Alignment = value;
                SetVerticesDirty();
            }
        }

        public HorizontalWrapMode horizontalOverflow
        {
            get { return m_HorizontalOverflow; }
            set
            {
                if (m_HorizontalOverflow == value)
                    return;
                m_HorizontalOverflow = value;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        private float CharWidth
        {
            get { return m_FontSize * 0.5f; }
        }

        private string[] Lines()
        {
            return s_RichTextTag.Replace(m_Text, string.Empty).Split('\n');
        }

        // Width of the longest line, unwrapped.
        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in Lines())
                    longest = Math.Max(longest, line.Length);
                return longest * CharWidth;
            }
        }

        // Height of all lines; when wrapping, long lines take as many rows as the rectangle's width needs.
        public virtual float preferredHeight
        {
            get
            {
                if (m_Text.Length == 0)
                    return 0f;
                RectTransform rt = rectTransform;
                float width = rt != null ? rt.rect.width : 0f;
                int rows = 0;
                foreach (string line in Lines())
                {
                    float lineWidth = line.Length * CharWidth;
                    if (m_HorizontalOverflow == HorizontalWrapMode.Wrap && width > 0f && lineWidth > width)
                        rows += (int)Math.Ceiling(lineWidth / width);
                    else
                        rows += 1;
                }
                return rows * (float)m_FontSize;
            }
        }

        public virtual float minWidth { get { return 0f; } }
        public virtual float flexibleWidth { get { return -1f; } }
        public virtual float minHeight { get { return 0f; } }
        public virtual float flexibleHeight { get { return -1f; } }
        public virtual int layoutPriority { get { return 0; } }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
    }
}
