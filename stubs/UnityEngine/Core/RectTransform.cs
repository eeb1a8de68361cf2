// Stand-in for Unity's RectTransform (UnityEngine): a Transform with anchors, pivot, size and anchored position; rect and corners are computed from the parent's rect.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchoredPosition = Vector2.zero;
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { m_AnchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { m_AnchorMax = value; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return m_AnchoredPosition; }
            set { m_AnchoredPosition = value; }
        }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z); }
            set
            {
                m_AnchoredPosition = new Vector2(value.x, value.y);
                m_LocalPosition.z = value.z;
            }
        }

        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                m_AnchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        // The rect in local space, relative to the pivot: its size is sizeDelta plus the
        // parent's size times the anchor spread.
        public Rect rect
        {
            get
            {
                Vector2 size = m_SizeDelta + Vector2.Scale(m_AnchorMax - m_AnchorMin, ParentSize());
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        private Vector2 ParentSize()
        {
            RectTransform parentRect = m_Parent as RectTransform;
            return parentRect == null ? Vector2.zero : parentRect.rect.size;
        }

        // The point in the parent's space that anchoredPosition is measured from.
        private Vector2 AnchorReference()
        {
            RectTransform parentRect = m_Parent as RectTransform;
            if (parentRect == null) return Vector2.zero;
            Rect r = parentRect.rect;
            var anchor = new Vector2(m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x,
                                 m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y);
            return r.min + Vector2.Scale(anchor, r.size);
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 reference = AnchorReference();
            return new Vector3(m_AnchoredPosition.x + reference.x, m_AnchoredPosition.y + reference.y, m_LocalPosition.z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            Vector2 reference = AnchorReference();
            m_AnchoredPosition = new Vector2(value.x - reference.x, value.y - reference.y);
            m_LocalPosition.z = value.z;
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements.");
                return;
            }
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
            {
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 parentSize = ParentSize();
            if (axis == Axis.Horizontal)
            {
                m_SizeDelta.x = size - parentSize.x * (m_AnchorMax.x - m_AnchorMin.x);
            }
            else
            {
                m_SizeDelta.y = size - parentSize.y * (m_AnchorMax.y - m_AnchorMin.y);
            }
        }
    }
}
