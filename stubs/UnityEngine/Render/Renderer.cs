// Stand-in for Unity's renderers (UnityEngine): Renderer, MeshRenderer, SpriteRenderer,
// ParticleSystemRenderer, MeshFilter, and UnityEngine.Rendering.ShadowCastingMode. They hold state; nothing is drawn.
using System;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
    }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_SharedMaterials = new Material[0];
        private bool m_Instanced;

        internal override void OnCloned() { m_SharedMaterials = (Material[])m_SharedMaterials.Clone(); }

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; }
        public bool receiveShadows { get; set; }
        public bool useLightProbes { get; set; }

        // World-space box: the local bounds of the drawn shape moved to the transform's position.
        public virtual Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds();
                return new Bounds(transform.position + local.center, local.size);
            }
        }

        internal virtual Bounds LocalBounds() { return new Bounds(); }

        public Material sharedMaterial
        {
            get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
            set
            {
                if (m_SharedMaterials.Length == 0) m_SharedMaterials = new Material[1];
                m_SharedMaterials[0] = value;
                m_Instanced = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_SharedMaterials.Clone(); }
            set { m_SharedMaterials = value == null ? new Material[0] : (Material[])value.Clone(); m_Instanced = false; }
        }

        // Reading material gives this renderer its own copies of the shared materials, once.
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { sharedMaterial = value; m_Instanced = true; }
        }

        public Material[] materials
        {
            get { Instance(); return sharedMaterials; }
            set { sharedMaterials = value; m_Instanced = true; }
        }

        private void Instance()
        {
            if (m_Instanced) return;
            for (int i = 0; i < m_SharedMaterials.Length; i++)
                if (m_SharedMaterials[i] != null)
                    m_SharedMaterials[i] = new Material(m_SharedMaterials[i]);
            m_Instanced = true;
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            return filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds();
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }

        internal override Bounds LocalBounds() { return sprite != null ? sprite.bounds : new Bounds(); }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
        private Mesh m_SharedMesh;
        private bool m_Instanced;

        public Mesh sharedMesh
        {
            get { return m_SharedMesh; }
            set { m_SharedMesh = value; m_Instanced = false; }
        }

        // Reading mesh gives this filter its own copy of the shared mesh, once.
        public Mesh mesh
        {
            get
            {
                if (!m_Instanced && m_SharedMesh != null)
                {
                    Mesh copy = new Mesh();
                    copy.name = m_SharedMesh.name;
                    copy.vertices = m_SharedMesh.vertices;
                    copy.normals = m_SharedMesh.normals;
                    copy.uv = m_SharedMesh.uv;
                    copy.colors = m_SharedMesh.colors;
                    copy.triangles = m_SharedMesh.triangles;
                    copy.bounds = m_SharedMesh.bounds;
                    m_SharedMesh = copy;
                }
                m_Instanced = true;
                return m_SharedMesh;
            }
            set { m_SharedMesh = value; m_Instanced = true; }
        }
    }
}
