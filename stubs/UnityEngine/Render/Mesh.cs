// Stand-in for Unity's Mesh and CombineInstance (UnityEngine): vertex data kept in memory, with
// real bounds and normals recalculation and real mesh combining; nothing is uploaded or drawn.
// Getters return copies and setters store copies, as the engine does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector2[] m_UV = new Vector2[0];
        private Color[] m_Colors = new Color[0];
        private int[] m_Triangles = new int[0];
        private Bounds m_Bounds;

        public Mesh() { }

        private static T[] Copy<T>(T[] source) { return source == null ? new T[0] : (T[])source.Clone(); }

        public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }
        public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
        public Vector2[] uv { get { return Copy(m_UV); } set { m_UV = Copy(value); } }
        public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
        public int[] triangles { get { return Copy(m_Triangles); } set { m_Triangles = Copy(value); } }

        public Color32[] colors32
        {
            get
            {
                Color32[] result = new Color32[m_Colors.Length];
                for (int i = 0; i < result.Length; i++) result[i] = m_Colors[i];
                return result;
            }
            set
            {
                m_Colors = new Color[value == null ? 0 : value.Length];
                for (int i = 0; i < m_Colors.Length; i++) m_Colors[i] = value[i];
            }
        }

        public int vertexCount { get { return m_Vertices.Length; } }
        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

        public void MarkDynamic() { }
        public void Optimize() { }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_UV = new Vector2[0];
            m_Colors = new Color[0];
            m_Triangles = new int[0];
            m_Bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(); return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            for (int i = 1; i < m_Vertices.Length; i++)
            {
                min = Vector3.Min(min, m_Vertices[i]);
                max = Vector3.Max(max, m_Vertices[i]);
            }
            Bounds b = new Bounds();
            b.SetMinMax(min, max);
            m_Bounds = b;
        }

        // Area-weighted face normals summed per vertex.
        public void RecalculateNormals()
        {
            Vector3[] normals = new Vector3[m_Vertices.Length];
            for (int t = 0; t + 2 < m_Triangles.Length; t += 3)
            {
                int a = m_Triangles[t], b = m_Triangles[t + 1], c = m_Triangles[t + 2];
                Vector3 n = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                normals[a] += n; normals[b] += n; normals[c] += n;
            }
            for (int i = 0; i < normals.Length; i++) normals[i] = normals[i].normalized;
            m_Normals = normals;
        }

        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }

        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<Vector3> vertices = new List<Vector3>();
            List<Vector3> normals = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<Color> colors = new List<Color>();
            List<int> triangles = new List<int>();
            bool anyNormals = false, anyUV = false, anyColors = false;
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null) continue;
                anyNormals |= ci.mesh.m_Normals.Length > 0;
                anyUV |= ci.mesh.m_UV.Length > 0;
                anyColors |= ci.mesh.m_Colors.Length > 0;
            }
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                Matrix4x4 matrix = useMatrices ? ci.transform : Matrix4x4.identity;
                int offset = vertices.Count;
                int count = m.m_Vertices.Length;
                for (int i = 0; i < count; i++)
                {
                    vertices.Add(matrix.MultiplyPoint3x4(m.m_Vertices[i]));
                    if (anyNormals) normals.Add(i < m.m_Normals.Length ? matrix.MultiplyVector(m.m_Normals[i]).normalized : Vector3.zero);
                    if (anyUV) uvs.Add(i < m.m_UV.Length ? m.m_UV[i] : Vector2.zero);
                    if (anyColors) colors.Add(i < m.m_Colors.Length ? m.m_Colors[i] : Color.white);
                }
                foreach (int index in m.m_Triangles) triangles.Add(index + offset);
            }
            Clear();
            m_Vertices = vertices.ToArray();
            m_Normals = normals.ToArray();
            m_UV = uvs.ToArray();
            m_Colors = colors.ToArray();
            m_Triangles = triangles.ToArray();
            RecalculateBounds();
        }
    }
}
