// Stand-in for Unity's Image and RawImage (UnityEngine.UI): hold the sprite or texture and their settings;
// SetNativeSize sizes the rectangle to the sprite's pixels. Nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite == value)
                    return;
                m_Sprite = value;
                SetAllDirty();
            }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set
            {
                float clamped = Mathf.Clamp01(value);
                if (m_FillAmount == clamped)
                    return;
                m_FillAmount = clamped;
                SetVerticesDirty();
            }
        }

        // Legacy name of the alpha below which clicks pass through.
        public float eventAlphaThreshold { get; set; }

        // The sprite's pixel size, scaled by the canvas's reference pixels per unit.
        public void SetNativeSize()
        {
            Sprite s = m_Sprite;
            RectTransform rt = rectTransform;
            if (s == null || rt == null)
                return;
            Canvas c = canvas;
            float referencePpu = c != null ? c.referencePixelsPerUnit : 100f;
            float scale = s.pixelsPerUnit > 0f ? referencePpu / s.pixelsPerUnit : 1f;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(s.rect.width * scale, s.rect.height * scale);
            SetAllDirty();
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture
        {
            get { return m_Texture; }
            set
            {
                if (m_Texture == value)
                    return;
                m_Texture = value;
                SetVerticesDirty();
                SetMaterialDirty();
            }
        }

        public Rect uvRect
        {
            get { return m_UVRect; }
            set
            {
                if (m_UVRect == value)
                    return;
                m_UVRect = value;
                SetVerticesDirty();
            }
        }
    }
}
