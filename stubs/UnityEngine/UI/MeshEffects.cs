// Stand-in for Unity's BaseMeshEffect, Shadow and Outline (UnityEngine.UI): effects that rewrite a graphic's
// vertex stream; Shadow adds an offset copy of the mesh in the effect colour, Outline four of them.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [ExecuteInEditMode]
    public abstract class BaseMeshEffect : UIBehaviour
    {
        private Graphic m_Graphic;

        protected Graphic graphic
        {
            get
            {
                if (m_Graphic == null)
                    m_Graphic = GetComponent<Graphic>();
                return m_Graphic;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (graphic != null)
                graphic.SetVerticesDirty();
        }

        protected override void OnDisable()
        {
            if (graphic != null)
                graphic.SetVerticesDirty();
            base.OnDisable();
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] private Vector2 m_EffectDistance = new Vector2(1f, -1f);
        [SerializeField] private bool m_UseGraphicAlpha = true;

        public Color effectColor
        {
            get { return m_EffectColor; }
            set
            {
                m_EffectColor = value;
                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        public Vector2 effectDistance
        {
            get { return m_EffectDistance; }
            set
            {
                m_EffectDistance = value;
                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        // Adds a copy of the source vertices moved by (x, y) in the effect colour.
        protected void AppendShadow(List<UIVertex> source, List<UIVertex> result, float x, float y)
        {
            Color32 shadowColor = m_EffectColor;
            for (int i = 0; i < source.Count; i++)
            {
                UIVertex vertex = source[i];
                vertex.position.x += x;
                vertex.position.y += y;
                Color32 c = shadowColor;
                if (m_UseGraphicAlpha)
                    c.a = (byte)(c.a * source[i].color.a / 255);
                vertex.color = c;
                result.Add(vertex);
            }
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
                return;
            List<UIVertex> verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);
            List<UIVertex> result = new List<UIVertex>(verts.Count * 2);
            AppendShadow(verts, result, m_EffectDistance.x, m_EffectDistance.y);
            result.AddRange(verts);
            vh.Clear();
            vh.AddUIVertexTriangleStream(result);
        }
    }

    public class Outline : Shadow
    {
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
                return;
            List<UIVertex> verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);
            Vector2 d = effectDistance;
            List<UIVertex> result = new List<UIVertex>(verts.Count * 5);
            AppendShadow(verts, result, d.x, d.y);
            AppendShadow(verts, result, d.x, -d.y);
            AppendShadow(verts, result, -d.x, d.y);
            AppendShadow(verts, result, -d.x, -d.y);
            result.AddRange(verts);
            vh.Clear();
            vh.AddUIVertexTriangleStream(result);
        }
    }
}
