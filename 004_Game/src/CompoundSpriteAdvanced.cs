/*
 * Merges a list of mesh elements into one dynamic Unity mesh on the same GameObject, with a scale,
 * offset and color for each element and for the whole sprite. FullRebuild sums the vertex and
 * index counts that each valid element reports through GetInfo, allocates shared vertex, UV, color
 * and index arrays, and gives each element its slice through Initialization. Rebuild then lets
 * every element write its slice and uploads the arrays once. Changes that keep array sizes only
 * rewrite slices, while any change in an element's size goes back through FullRebuild. Initialize,
 * run from Awake when no mesh exists yet, must come before any rebuild.
 */
using System;
using Elsarex.Framework;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public sealed class CompoundSpriteAdvanced : MonoCached, IEnumerable<CompoundSpriteAdvanced.Element>
{
    /// <summary>
    /// One source mesh placed inside the compound mesh. It keeps its own copy of the geometry in
    /// the self arrays and holds references to the owner's shared arrays, writing its vertices from
    /// verticesStart and its indices from trianglesStart.
    /// </summary>
    [Serializable]
    public class Element
    {
        /// <summary>
        /// Flags read only through SnappingOffset, and only when globalScaleOnlyForPosition is set.
        /// </summary>
        [Flags]
        private enum Snapping
        {
            Left   = 1,
            Right  = 2,
            Top    = 4,
            Bottom = 8
        }

        [SerializeField]
        private Mesh mesh;

        [SerializeField]
        private Vector2 scale  = Vector2.one;

        [SerializeField]
        private Vector2 offset = Vector2.zero;

        [SerializeField]
        private Color color    = Color.white;

        /// <summary>
        /// When true, the owner's scale moves this element's offset but does not stretch its
        /// vertices. When false, the whole element, geometry and offset, is multiplied by the
        /// owner's scale.
        /// </summary>
        [SerializeField]
        private bool globalScaleOnlyForPosition;

        [SerializeField, BitMask(false)]
        private Snapping snapping;

        /// <summary>
        /// Set by GetInfo to true once geometry was taken from a mesh with at least one vertex;
        /// invalid elements are skipped by the owner's layout, lookups and enumeration.
        /// </summary>
        [NonSerialized]
        private bool isValid;

        public bool IsValid { get { return isValid; } }

        /// <summary>
        /// Number of vertices, and below it the number of indices (not triangles), in the self
        /// arrays; zero means not yet read, which makes the count properties call GetInfo.
        /// </summary>
        [NonSerialized]
        private int verticesCount;

        /// <summary>
        /// First slot of this element in the owner's vertex, UV and color arrays, assigned by
        /// Initialization.
        /// </summary>
        [NonSerialized]
        private int verticesStart;

        [NonSerialized]
        private int trianglesCount;

        /// <summary>
        /// First slot of this element in the owner's index array.
        /// </summary>
        [NonSerialized]
        private int trianglesStart;

        /// <summary>
        /// Element-local geometry, taken from the source mesh, from CopyFromMesh or grown by the
        /// resize methods; its indices are local and start at 0.
        /// </summary>
        [NonSerialized]
        private Vector3[] selfVertices;

        [NonSerialized]
        private Vector2[] selfUv;

        [NonSerialized]
        private int[] selfTriangles;

        /// <summary>
        /// The owner's arrays, shared by all elements; each element writes only its own slice.
        /// </summary>
        [NonSerialized]
        private Vector3[] vertices;

        [NonSerialized]
        private Vector2[] uv;

        [NonSerialized]
        private Color32[] colors;

        [NonSerialized]
        private int[] triangles;

        /// <summary>
        /// Mesh the shared arrays are uploaded to when a fill runs with updateMesh true.
        /// </summary>
        [NonSerialized]
        private Mesh ownerMesh;

        [NonSerialized]
        private CompoundSpriteAdvanced owner;

        public Mesh Mesh { get { return mesh; } }

        /// <summary>
        /// Setting the scale or offset rewrites and uploads only this element's positions;
        /// Initialization must have run, because the fill reads the owner's scale and writes into
        /// its arrays.
        /// </summary>
        public Vector2 Scale
        {
            get { return scale; }
            set
            {
                scale = value;
                FillPosition();
            }
        }

        public Vector2 Offset
        {
            get { return offset; }
            set
            {
                offset = value;
                FillPosition();
            }
        }

        /// <summary>
        /// Setting the color rewrites this element's slice of the color array, tinted by the
        /// owner's color.
        /// </summary>
        public Color Color
        {
            get { return color; }
            set
            {
                color = value;
                FillColor();
            }
        }

        /// <summary>
        /// Shift added to vertices in the globalScaleOnlyForPosition mode. For each set flag it is
        /// half the source mesh's bounds extent times the element scale's absolute value times
        /// (owner scale - 1), positive for Left and Bottom and negative for Right and Top. For
        /// example, width 2, scale.x 1, owner scale.x 3 and Left give local 1 and offset.x 1*3-1 =
        /// 2. Left with Right, or Bottom with Top, cancel to 0, because the second flag adds the
        /// opposite amount.
        /// </summary>
        private Vector2 SnappingOffset
        {
            get
            {
                // With an owner scale of exactly 1 on both axes every shift would be 0, so the
                // bounds lookups are skipped.
                if (owner.scale.x == 1f && owner.scale.y == 1f) return Vector2.zero;

                var offset = Vector2.zero;

                if ((snapping & Snapping.Left) == Snapping.Left)
                {
                    var local = 0.5f * mesh.bounds.size.x * Mathf.Abs(scale.x);
                    offset.x = local * owner.scale.x - local;
                }

                if ((snapping & Snapping.Right) == Snapping.Right)
                {
                    var local = 0.5f * mesh.bounds.size.x * Mathf.Abs(scale.x);
                    offset.x += -local * owner.scale.x + local;
                }

                if ((snapping & Snapping.Bottom) == Snapping.Bottom)
                {
                    var local = 0.5f * mesh.bounds.size.y * Mathf.Abs(scale.y);
                    offset.y = local * owner.scale.y - local;
                }

                if ((snapping & Snapping.Top) == Snapping.Top)
                {
                    var local = 0.5f * mesh.bounds.size.y * Mathf.Abs(scale.y);
                    offset.y += -local * owner.scale.y + local;
                }

                return offset;
            }
        }

        public Vector3[] Vertices { get { return selfVertices; } }

        public Vector2[] TexCoords { get { return selfUv; } }

        public int[] Indices { get { return selfTriangles; } }

        /// <summary>
        /// World-space box of this element: the source mesh's bounds center goes through the vertex
        /// formula of the selected mode, with z set to 0, and then through the owner's
        /// selfTransform.TransformPoint.
        /// </summary>
        public Bounds Bounds
        {
            get
            {
                var bounds = mesh.bounds;

                Vector3 center;
                if (globalScaleOnlyForPosition)
                {
                    center = owner.selfTransform.TransformPoint(bounds.center.x * scale.x + offset.x * owner.scale.x + owner.offset.x,
                                                                bounds.center.y * scale.y + offset.y * owner.scale.y + owner.offset.y, 0f);
                }
                else
                {
                    center = owner.selfTransform.TransformPoint((bounds.center.x * scale.x + offset.x) * owner.scale.x + owner.offset.x,
                                                                (bounds.center.y * scale.y + offset.y) * owner.scale.y + owner.offset.y, 0f);
                }

                // Size is multiplied by the combined scale and can be negative when a scale
                // is negative.
                var size = bounds.size;
                size.x *= scale.x * owner.scale.x;
                size.y *= scale.y * owner.scale.y;

                return new Bounds(center, size);
            }
        }

        /// <summary>
        /// Reads the count on demand: a zero cache makes GetInfo run, which may also load the
        /// geometry from the source mesh. An element whose mesh is empty stays at 0 and repeats the
        /// check on every read.
        /// </summary>
        public int VerticesCount
        {
            get
            {
                if (verticesCount == 0)
                {
                    int v;
                    int i;

                    GetInfo(out v, out i);
                }

                return verticesCount;
            }
        }

        /// <summary>
        /// Index count divided by 3; for example, 12 cached indices report 4 triangles.
        /// </summary>
        public int TrianglesCount
        {
            get
            {
                if (trianglesCount == 0)
                {
                    int v;
                    int i;

                    GetInfo(out v, out i);
                }

                return trianglesCount / 3;
            }
        }

        /// <summary>
        /// Changes the vertex capacity. Array.Resize keeps existing entries and pads new ones with
        /// default values. Unchanged or non-positive counts are ignored. The shared arrays must
        /// change size too, so the owner does a full rebuild.
        /// </summary>
        public void ResizeVertices(int verticesCount)
        {
            if (this.verticesCount != verticesCount && verticesCount > 0)
            {
                Array.Resize(ref selfVertices, this.verticesCount = verticesCount);
                Array.Resize(ref selfUv, verticesCount);

                if (owner != null) owner.FullRebuild();
            }
        }

        /// <summary>
        /// Takes a triangle count and stores three indices per triangle; for example, 2 triangles
        /// give 6 indices.
        /// </summary>
        public void ResizeIndices(int trianglesCount)
        {
            trianglesCount *= 3;

            if (trianglesCount != this.trianglesCount && trianglesCount > 0)
            {
                Array.Resize(ref selfTriangles, this.trianglesCount = trianglesCount);
                if (owner != null) owner.FullRebuild();
            }
        }

        /// <summary>
        /// Combines both resizes so that at most one full rebuild of the owner runs.
        /// </summary>
        public void Resize(int verticesCount, int trianglesCount)
        {
            bool recalculate = false;

            if (this.verticesCount != verticesCount && verticesCount > 0)
            {
                Array.Resize(ref selfVertices, this.verticesCount = verticesCount);
                Array.Resize(ref selfUv, verticesCount);
                recalculate = true;
            }

            trianglesCount *= 3;

            if (trianglesCount != this.trianglesCount && trianglesCount > 0)
            {
                Array.Resize(ref selfTriangles, this.trianglesCount = trianglesCount);
                recalculate = true;
            }

            if (recalculate && owner != null) owner.FullRebuild();
        }

        /// <summary>
        /// Replaces this element's geometry with a copy of another mesh's vertices, UVs and
        /// indices; meshes with fewer than 3 vertices or fewer than 3 indices are ignored. A change
        /// in either size needs a full rebuild of the owner; otherwise only this element's slice is
        /// rewritten and uploaded.
        /// </summary>
        public void CopyFromMesh(Mesh mesh)
        {
            if (mesh == null || mesh.vertexCount < 3) return;

            var source = mesh.triangles;

            if (source == null || source.Length < 3) return;

            var recalculate = false;

            if (verticesCount != mesh.vertexCount)
            {
                Array.Resize(ref selfVertices, verticesCount = mesh.vertexCount);
                Array.Resize(ref selfUv, verticesCount);

                recalculate = true;
            }

            if (trianglesCount != source.Length)
            {
                Array.Resize(ref selfTriangles, trianglesCount = source.Length);

                recalculate = true;
            }

            Array.Copy(mesh.vertices, selfVertices, verticesCount);
            Array.Copy(mesh.uv, selfUv, verticesCount);
            Array.Copy(source, selfTriangles, trianglesCount);

            if (owner != null)
            {
                if (recalculate) owner.FullRebuild();
                else FillData();
            }
        }

        /// <summary>
        /// Reports counts for the layout and returns whether the element takes part. Once the self
        /// arrays exist, their lengths are used and the earlier validity is returned unchanged.
        /// Otherwise the geometry is copied out of the source mesh. A mesh with vertices but no
        /// indices is still valid but reports 0 vertices, so it adds nothing to the owner's arrays.
        /// </summary>
        public bool GetInfo(out int verticesCount, out int trianglesCount)
        {
            if (selfVertices != null && selfUv != null && selfTriangles != null)
            {
                this.verticesCount = verticesCount = selfVertices.Length;
                this.trianglesCount = trianglesCount = selfTriangles.Length;

                return isValid;
            }

            if (mesh == null || mesh.vertexCount < 1)
            {
                this.verticesCount = verticesCount = 0;
                this.trianglesCount = trianglesCount = 0;

                return isValid = false;
            }

            selfVertices = mesh.vertices;
            selfUv = mesh.uv;
            selfTriangles = mesh.triangles;

            this.verticesCount = verticesCount = selfVertices.Length;
            this.trianglesCount = trianglesCount = selfTriangles.Length;

            if (trianglesCount < 1) this.verticesCount = verticesCount = 0;

            return isValid = true;
        }

        /// <summary>
        /// FullRebuild calls this from the last element to the first with running totals. Each call
        /// subtracts its own counts to get its start, so slices follow list order. For example,
        /// elements of 4 and 6 vertices with a total of 10: the second gets start 4 and the first
        /// gets 0. OnDestroy calls it with nulls to drop the shared references.
        /// </summary>
        public void Initialization(Mesh ownerMesh, CompoundSpriteAdvanced owner, Vector3[] vertices, Vector2[] uv, Color32[] colors, int[] triangles, 
                                   ref int verticesCount, ref int trianglesCount)
        {
            this.ownerMesh = ownerMesh;
            this.owner = owner;
            this.vertices = vertices;
            this.uv = uv;
            this.colors = colors;
            this.triangles = triangles;

            this.verticesStart = verticesCount = verticesCount - this.verticesCount;
            this.trianglesStart = trianglesCount = trianglesCount - this.trianglesCount;
        }

        /// <summary>
        /// Writes positions, UVs, colors and shifted indices into this element's slice. With
        /// updateMesh false the caller uploads the arrays once for all elements, as Rebuild does.
        /// </summary>
        public void FillData(bool updateMesh = true)
        {
            if (verticesCount > 0)
            {
                // Element color multiplied by the owner's color, then converted to bytes.
                var color = (Color32)(this.color * owner.Color);
                int i, j, k, l;

                // In global-scale mode, vertices keep only the element scale, the element offset
                // is scaled by the owner and the snapping shift is added. Otherwise the scaled and
                // offset vertex is scaled again by the owner; for example, x 1, scale 2, offset 1,
                // owner scale 3 and owner offset 0 give (2+1)*3 = 9.
                if (globalScaleOnlyForPosition)
                {
                    var snappingOffset = SnappingOffset;
                    j = verticesStart;
                    for (i = 0; i < verticesCount; ++i)
                    {
                        vertices[j].x = selfVertices[i].x * scale.x + offset.x * owner.scale.x + owner.offset.x + snappingOffset.x;
                        vertices[j].y = selfVertices[i].y * scale.y + offset.y * owner.scale.y + owner.offset.y + snappingOffset.y;
                        vertices[j].z = 0f;

                        uv[j] = selfUv[i];

                        colors[j] = color;

                        ++j;
                    }
                }
                else
                {
                    k = verticesStart;
                    for (l = 0; l < verticesCount; ++l)
                    {
                        vertices[k].x = (selfVertices[l].x*scale.x + offset.x) * owner.scale.x + owner.offset.x;
                        vertices[k].y = (selfVertices[l].y*scale.y + offset.y) * owner.scale.y + owner.offset.y;
                        vertices[k].z = 0f;

                        uv[k] = selfUv[l];

                        colors[k] = color;

                        ++k;
                    }
                }

                // Local indices are shifted into the shared vertex range; for example, local index
                // 2 of an element starting at vertex 4 becomes 6.
                j = trianglesStart;
                for (i = 0; i < trianglesCount; ++i)
                {
                    triangles[j] = verticesStart + selfTriangles[i];

                    ++j;
                }

                if (updateMesh)
                {
                    // The mesh properties take whole arrays, so all of them are assigned, and
                    // bounds are recalculated because positions changed.
                    ownerMesh.vertices = vertices;
                    ownerMesh.uv = uv;
                    ownerMesh.colors32 = colors;
                    ownerMesh.triangles = triangles;
                    ownerMesh.RecalculateBounds();
                }
            }
        }

        /// <summary>
        /// Uses the same position formulas as FillData, but writes only x and y; z, UVs, colors and
        /// indices keep what the last FillData wrote.
        /// </summary>
        public void FillPosition(bool updateMesh = true)
        {
            if (verticesCount > 0)
            {
                int i;
                int j;

                if (globalScaleOnlyForPosition)
                {
                    var snappingOffset = SnappingOffset;
                    j = verticesStart;
                    for (i = 0; i < verticesCount; ++i)
                    {
                        vertices[j].x = selfVertices[i].x * scale.x + offset.x * owner.scale.x + owner.offset.x + snappingOffset.x;
                        vertices[j].y = selfVertices[i].y * scale.y + offset.y * owner.scale.y + owner.offset.y + snappingOffset.y;

                        ++j;
                    }
                }
                else
                {
                    j = verticesStart;
                    for (i = 0; i < verticesCount; ++i)
                    {
                        vertices[j].x = (selfVertices[i].x * scale.x + offset.x) * owner.scale.x + owner.offset.x;
                        vertices[j].y = (selfVertices[i].y * scale.y + offset.y) * owner.scale.y + owner.offset.y;

                        ++j;
                    }
                }

                if (updateMesh)
                {
                    ownerMesh.vertices = vertices;
                    ownerMesh.RecalculateBounds();
                }
            }
        }

        /// <summary>
        /// Like FillPosition, but also copies the UVs again from the self array.
        /// </summary>
        public void FillPositionAndUV(bool updateMesh = true)
        {
            if (verticesCount > 0)
            {
                int i;
                int j;

                if (globalScaleOnlyForPosition)
                {
                    var snappingOffset = SnappingOffset;
                    j = verticesStart;
                    for (i = 0; i < verticesCount; ++i)
                    {
                        vertices[j].x = selfVertices[i].x * scale.x + offset.x * owner.scale.x + owner.offset.x  + snappingOffset.x;
                        vertices[j].y = selfVertices[i].y * scale.y + offset.y * owner.scale.y + owner.offset.y + snappingOffset.y;

                        uv[j] = selfUv[i];

                        ++j;
                    }
                }
                else
                {
                    j = verticesStart;
                    for (i = 0; i < verticesCount; ++i)
                    {
                        vertices[j].x = (selfVertices[i].x*scale.x + offset.x) * owner.scale.x + owner.offset.x;
                        vertices[j].y = (selfVertices[i].y*scale.y + offset.y) * owner.scale.y + owner.offset.y;

                        uv[j] = selfUv[i];

                        ++j;
                    }
                }

                if (updateMesh)
                {
                    ownerMesh.vertices = vertices;
                    ownerMesh.uv = uv;
                    ownerMesh.RecalculateBounds();
                }
            }
        }

        /// <summary>
        /// Fills only this element's color slice; positions are untouched, so bounds are not
        /// recalculated.
        /// </summary>
        public void FillColor(bool updateMesh = true)
        {
            if (verticesCount > 0)
            {
                var color = (Color32)(this.color * owner.Color);

                var length = verticesStart + verticesCount;
                for (var i = verticesStart; i < length; ++i) colors[i] = color;

                if (updateMesh) ownerMesh.colors32 = colors;
            }
        }
    }

    /// <summary>
    /// Shared buffers covering all elements, sized by FullRebuild and uploaded to the mesh.
    /// </summary>
    [NonSerialized]
    private Vector3[] vertices;

    [NonSerialized]
    private Vector2[] uv;

    [NonSerialized]
    private Color32[] colors;

    [NonSerialized]
    private int[] triangles;

    /// <summary>
    /// Mesh created at runtime; IsInitialized and Awake check whether it exists.
    /// </summary>
    [NonSerialized]
    private Mesh mesh;

    [NonSerialized]
    private MeshFilter meshFilter;

    [NonSerialized]
    private MeshRenderer meshRenderer;

    /// <summary>
    /// Element slices in the shared arrays follow the order of this list.
    /// </summary>
    [SerializeField]
    private List<Element> elements = new List<Element>();

    /// <summary>
    /// Transform for the whole sprite, applied to every element; how it applies depends on each
    /// element's globalScaleOnlyForPosition.
    /// </summary>
    [SerializeField]
    private Vector2 scale = Vector2.one;

    [SerializeField]
    private Vector2 offset = Vector2.zero;

    [SerializeField]
    private Color color = Color.white;

    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

    public Material CurrentMaterial
    {
        get { return meshRenderer.sharedMaterial; }
        set { meshRenderer.sharedMaterial = value; }
    }

    /// <summary>
    /// Setting the scale or offset rewrites every element's positions and uploads the vertices
    /// once.
    /// </summary>
    public Vector2 Scale
    {
        get { return scale; }
        set
        {
            scale = value;
            RebuildPosition();
        }
    }

    public Vector2 Offset
    {
        get { return offset; }
        set
        {
            offset = value;
            RebuildPosition();
        }
    }

    /// <summary>
    /// Setting the color retints every element, since each element's color is multiplied by this
    /// one.
    /// </summary>
    public Color Color
    {
        get { return color; }
        set
        {
            color = value;
            RebuildColor();
        }
    }

    public Bounds MeshBounds { get { return mesh.bounds; } }

    /// <summary>
    /// Mesh bounds moved by the transform's position only; the transform's rotation and scale are
    /// not applied.
    /// </summary>
    public Bounds Bounds
    {
        get
        {
            var bounds = mesh.bounds;
            bounds.center += transform.position;

            return bounds;
        }
    }

    public bool IsInitialized { get { return mesh != null; } }

    public int VerticesCount { get { return vertices == null ? 0 : vertices.Length; } }

    public int TrianglesCount { get { return triangles == null ? 0 : triangles.Length / 3; } }

    public int ElementsCount { get { return elements == null ? 0 : elements.Count; } }

    /// <summary>
    /// Returns null for an out-of-range index or for a null or invalid entry.
    /// </summary>
    public Element GetElement(int index)
    {
        if (elements == null) return null;

        if (index <= -1 || index >= elements.Count) return null;

        if (elements[index] == null || !elements[index].IsValid) return null;

        return elements[index];
    }

    /// <summary>
    /// Name lookup that ignores case: an exact match is returned at once, otherwise the first
    /// element whose mesh name contains the text. Names shorter than the text cannot contain it and
    /// are skipped.
    /// </summary>
    public Element GetElement(string meshSubString)
    {
        if (elements == null) return null;

        meshSubString = meshSubString.ToLower();

        Element firstElement = null;

        foreach (var element in elements)
        {
            if (element == null || !element.IsValid || element.Mesh.name.Length < meshSubString.Length) continue;

            var elementName = element.Mesh.name.ToLower();

            if (elementName.Equals(meshSubString)) return element;

            if (firstElement == null) if (elementName.Contains(meshSubString)) firstElement = element;
        }

        return firstElement;
    }

    /// <summary>
    /// Collects every valid element whose mesh name equals or contains the text, ignoring case, and
    /// returns null rather than an empty array when none match.
    /// </summary>
    public Element[] GetElements(string meshSubString)
    {
        if (elements == null) return null;

        meshSubString = meshSubString.ToLower();

        var returnElements = new List<Element>();

        foreach (var element in elements)
        {
            if (element == null || !element.IsValid || element.Mesh.name.Length < meshSubString.Length) continue;

            var elementName = element.Mesh.name.ToLower();

            if (elementName.Equals(meshSubString)) returnElements.Add(element);
            else if (elementName.Contains(meshSubString)) returnElements.Add(element);
        }

        return returnElements.Count < 1 ? null : returnElements.ToArray();
    }

    /// <summary>
    /// Refills all slices without uploading per element, then uploads the four arrays and
    /// recalculates bounds once.
    /// </summary>
    public void Rebuild()
    {
        for (int i = 0, length = elements.Count; i < length; ++i) elements[i].FillData(false);

        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.colors32 = colors;
        mesh.triangles = triangles;
        mesh.RecalculateBounds();
    }

    /// <summary>
    /// Rewrites positions only, as needed after the owner's scale or offset changed.
    /// </summary>
    public void RebuildPosition()
    {
        for (int i = 0, length = elements.Count; i < length; ++i) elements[i].FillPosition(false);

        mesh.vertices = vertices;
        mesh.RecalculateBounds();
    }

    public void RebuildColor()
    {
        for (var i = 0; i < elements.Count; ++i) elements[i].FillColor(false);

        mesh.colors32 = colors;
    }

    /// <summary>
    /// Recomputes the layout: counts the valid elements, allocates new shared arrays, assigns
    /// slices, then refills everything.
    /// </summary>
    public void FullRebuild()
    {
        var verticesCount = 0;
        var trianglesCount = 0;

        foreach (var element in elements)
        {
            int v;
            int i;

            if (element == null || !element.GetInfo(out v, out i)) continue;
            
            verticesCount += v;
            trianglesCount += i;
        }

        vertices = new Vector3[verticesCount];
        uv = new Vector2[verticesCount];
        colors = new Color32[verticesCount];
        triangles = new int[trianglesCount];

        // Walking backwards lets each Initialization take the remaining total minus its own count
        // as its start.
        for (var i = elements.Count - 1; i > -1; --i)
        {
            if (elements[i] == null || !elements[i].IsValid) continue;

            elements[i].Initialization(mesh, this, vertices, uv, colors, triangles, ref verticesCount, ref trianglesCount);
        }

        // Clearing first lets a new, possibly smaller vertex array be assigned without Unity
        // rejecting old triangles that index past its end.
        mesh.Clear();

        Rebuild();
    }

    /// <summary>
    /// Needs a MeshFilter and a MeshRenderer on the same object. Turns shadows off, creates the
    /// mesh marked as dynamic because it is rewritten often, and names it after the object.
    /// </summary>
    public void Initialize()
    {
        meshFilter = GetComponent<MeshFilter>();
        meshRenderer = GetComponent<Renderer>() as MeshRenderer;

        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        meshRenderer.receiveShadows = false;

        mesh = new Mesh();
        mesh.name = name;
        mesh.MarkDynamic();

        meshFilter.sharedMesh = mesh;

        FullRebuild();
    }

    protected override void Awake()
    {
        base.Awake();

        // Skips setup when Initialize has already created the mesh.
        if (mesh == null) Initialize();
    }

    /// <summary>
    /// Drops each valid element's references to the owner and shared arrays, clears the list, then
    /// destroys the runtime mesh immediately.
    /// </summary>
    private void OnDestroy()
    {
        foreach (var element in elements)
        {
            if (element == null || !element.IsValid) continue;

            int v = 0;
            int i = 0;

            element.Initialization(null, null, null, null, null, null, ref v, ref i);
        }

        elements.Clear();

        if (mesh != null) DestroyImmediate(mesh);
    }

    /// <summary>
    /// Yields valid elements in list order; the count is read once at the start.
    /// </summary>
    public IEnumerator<Element> GetEnumerator()
    {
        for (int i = 0, length = elements.Count; i < length; ++i)
        {
            var element = elements[i];

            if (element.IsValid) yield return element;
        }
    }
}
