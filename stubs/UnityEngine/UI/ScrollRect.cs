// Stand-in for Unity's ScrollRect (UnityEngine.UI): holds the content, the scroll flags, the velocity and
// the normalised scroll position as set; a potential drag stops the movement, the other handlers do nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private bool m_Inertia = true;

        private Vector2 m_Velocity;
        private Vector2 m_NormalizedPosition;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set { m_NormalizedPosition = value; }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_NormalizedPosition.x; }
            set { m_NormalizedPosition.x = value; }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set { m_NormalizedPosition.y = value; }
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            m_Velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { }

        public virtual void OnDrag(PointerEventData eventData) { }

        public virtual void OnEndDrag(PointerEventData eventData) { }

        public virtual void OnScroll(PointerEventData eventData) { }
    }
}
