// Stand-in for Unity's event data (UnityEngine.EventSystems): AbstractEventData, BaseEventData,
// PointerEventData and RaycastResult as plain data; the event cameras come from the raycasts' modules.
namespace UnityEngine.EventSystems
{
    public abstract class AbstractEventData
    {
        protected bool m_Used;

        public virtual bool used { get { return m_Used; } }

        public virtual void Reset() { m_Used = false; }

        public virtual void Use() { m_Used = true; }
    }

    public class BaseEventData : AbstractEventData
    {
        private readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }

        public GameObject selectedObject
        {
            get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null; }
            set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value); }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            eligibleForClick = false;
            pointerId = -1;
            button = InputButton.Left;
        }

        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public bool eligibleForClick { get; set; }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public bool dragging { get; set; }
        public InputButton button { get; set; }

        // Legacy: set by raycasters that hit something in the world.
        public Vector3 worldPosition { get; set; }
        public Vector3 worldNormal { get; set; }

        public Camera enterEventCamera
        {
            get { return pointerCurrentRaycast.module == null ? null : pointerCurrentRaycast.module.eventCamera; }
        }

        public Camera pressEventCamera
        {
            get { return pointerPressRaycast.module == null ? null : pointerPressRaycast.module.eventCamera; }
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public BaseRaycaster module;
        public float distance;
        public float index;
        public int depth;
        public int sortingLayer;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;

        public bool isValid
        {
            get { return module != null && gameObject != null; }
        }

        public void Clear()
        {
            this = default(RaycastResult);
        }
    }
}
