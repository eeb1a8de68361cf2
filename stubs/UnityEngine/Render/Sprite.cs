// Stand-in for Unity's Sprite (UnityEngine): a rectangle of a texture with a pivot and a
// pixels-per-unit scale; bounds are computed from them.
using System;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Rect m_Rect;
        private Vector2 m_Pivot;
        private float m_PixelsPerUnit = 100f;

        public Texture2D texture { get; private set; }
        public Rect rect { get { return m_Rect; } }
        public Rect textureRect { get { return m_Rect; } }
        public Vector2 pivot { get { return m_Pivot; } }
        public float pixelsPerUnit { get { return m_PixelsPerUnit; } }

        // Local box in world units; the pivot sits at the origin.
        public Bounds bounds
        {
            get
            {
                Vector2 size = m_Rect.size / m_PixelsPerUnit;
                Vector2 center = (m_Rect.size * 0.5f - m_Pivot) / m_PixelsPerUnit;
                return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0f));
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

        // pivot is given relative to the rect (0..1) and kept in pixels, as the engine does.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null) return null;
            Sprite sprite = new Sprite();
            sprite.texture = texture;
            sprite.m_Rect = rect;
            sprite.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            sprite.m_PixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f;
            return sprite;
        }
    }
}
