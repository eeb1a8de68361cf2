// Stand-in for Unity's Graphic and MaskableGraphic (UnityEngine.UI): colour and material
// state of a UI element; marking the layout dirty calls the registered layout callbacks. Nothing is drawn.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [ExecuteInEditMode]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultUI;

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;

        private UnityAction m_OnDirtyLayoutCallback;

        private static Material defaultGraphicMaterial
        {
            get
            {
                if (s_DefaultUI == null)
                    s_DefaultUI = new Material(Shader.Find("UI/Default"));
                return s_DefaultUI;
            }
        }

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color == value)
                    return;
                m_Color = value;
                SetVerticesDirty();
            }
        }

        // Without a material of its own a graphic draws with the default UI material.
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultGraphicMaterial; }
            set
            {
                if (m_Material == value)
                    return;
                m_Material = value;
                SetMaterialDirty();
            }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        // The nearest canvas above this element.
        public Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetLayoutDirty()
        {
            if (m_OnDirtyLayoutCallback != null)
                m_OnDirtyLayoutCallback();
        }

        public virtual void SetVerticesDirty() { }

        public virtual void SetMaterialDirty() { }

        public void RegisterDirtyLayoutCallback(UnityAction action)
        {
            m_OnDirtyLayoutCallback += action;
        }

        public void UnregisterDirtyLayoutCallback(UnityAction action)
        {
            m_OnDirtyLayoutCallback -= action;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetAllDirty();
        }

        // Fills the mesh with one quad over the element's rectangle in its colour.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            RectTransform rt = rectTransform;
            if (rt == null)
                return;
            Rect r = rt.rect;
            Color32 c = color;
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
