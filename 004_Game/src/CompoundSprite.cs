/*
 * Merges the non-null meshes in Meshes into one dynamic mesh on this object's MeshFilter. It adds
 * offset to each vertex and then multiplies by scale, can scale the UVs about their mean, and
 * paints every vertex one colour. Rebuild builds everything and caches the vertex and colour
 * arrays, and the Scale, Offset and Color setters then patch only those cached arrays through
 * RebuildPosition or RebuildColor, which assume Rebuild already ran for the same meshes. Rebuild
 * also records the mesh's x extent, scaled by local x scale, as LeftBorder and RightBorder.
 * meshFilter and meshRenderer are dereferenced without checks, so both must be assigned.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Elsarex.Framework;

/// <summary>
/// Initial version for composing a sprite from parts.
/// </summary>

public sealed class CompoundSprite : MonoCached
{
    [SerializeField]
    private Mesh[] meshes = null;

    [SerializeField]
    private Material material = null;

    /// <summary>
    /// The merged mesh is created on the first Rebuild and reused afterwards, so meshFilter keeps
    /// the same object across rebuilds.
    /// </summary>
    private Mesh mesh = null;

    [HideInInspector, SerializeField]
    private MeshFilter meshFilter = null;

    [SerializeField, HideInInspector]
    private MeshRenderer meshRenderer = null;

    /// <summary>
    /// These hold the last arrays given to the mesh, so RebuildPosition and RebuildColor can edit
    /// them in place instead of reading them back from the mesh.
    /// </summary>
    [NonSerialized] private Vector3[] vertices = null;
    [NonSerialized] private Color32[] colors = null;
    [NonSerialized] private bool hiddenWhenEmpty = false;

    [SerializeField]
    private Vector2 scale = Vector2.one;

    [SerializeField]
    private Color color = Color.white;

    [SerializeField]
    private Vector2 offset = Vector2.zero;

    [SerializeField]
    private Vector2 uvScale = Vector2.one;

    #region Properties

    public Material CurrentMaterial {
        get { return this.material; }
        set { this.material = value; }
    }

    public Mesh[] Meshes {
        get { return this.meshes; }
        set {
            // Only assigning a different array reference triggers a rebuild. Changing elements of
            // the current array needs an explicit Rebuild call.
            Mesh[] previousSprites = this.meshes;
            this.meshes = value;
            if (!ReferenceEquals(previousSprites, this.meshes)) {
                Rebuild();
            }
        }
    }

    public Mesh Mesh
    {
        get { return this.mesh; }
    }

    public Vector2 Scale
    {
        get { return this.scale; }
        set {
            // The setters compare before writing, so assigning an unchanged value skips the mesh
            // update.
            if (this.scale != value) {
                this.scale = value;
                RebuildPosition();
            }
        }
    }

    public Color Color {
        get { return this.color; }
        set {
            if (this.color != value) {
                this.color = value;
                RebuildColor();
            }
        }
    }

    public Vector2 Offset
    {
        get { return this.offset; }
        set
        {
            if (this.offset != value)
            {
                this.offset = value;
                RebuildPosition();
            }
        }
    }

    public float RightPos {
        get { return this.RightBorder + this.selfTransform.position.x; }
    }

    public float LeftPos
    {
        get { return this.LeftBorder + this.selfTransform.position.x; }
    }

    /// <summary>
    /// Set only by Rebuild, and RightPos and LeftPos add the world x position. For example,
    /// bounds.max.x 1.5, localScale.x 2 and position.x 10 give a RightBorder of 3 and a RightPos of
    /// 13.
    /// </summary>
    public float RightBorder
    {
        get; private set;
    }

    public float LeftBorder
    {
        get; private set;
    }

    public bool Visible
    {
        get { return this.meshRenderer.enabled; }
        set
        {
            if (value != this.meshRenderer.enabled)
            {
                this.meshRenderer.enabled = value;
            }
        }
    }

    #endregion

    #region Public Methods

    public void Rebuild()
    {
        // With no meshes, the renderer is hidden and the previous merged mesh is left as it was.
        if (this.meshes == null || this.meshes.Length < 1)
        {
            this.hiddenWhenEmpty |= Visible;
            Visible = false;
            return;
        }

        if (this.hiddenWhenEmpty)
        {
            this.hiddenWhenEmpty = false;
            Visible = true;
        }

        if (this.mesh == null)
        {
            this.mesh = new Mesh();
            this.mesh.MarkDynamic();
            this.meshFilter.sharedMesh = this.mesh;
        }

        var vertices = new List<Vector3>();
        var uvs = new List<Vector2>();
        var colors = new List<Color32>();
        var triangles = new List<int>();

        var color32 = (Color32)this.color;

        // voff counts the vertices already added, so each mesh's triangle indices are shifted past
        // those of earlier meshes.
        var voff = 0;

        foreach (var mesh in this.meshes) {
            if (mesh == null) {
                continue;
            }

            foreach (var v in mesh.vertices) {
                // Offset is added before scaling, so it is in unscaled mesh units. For example, v
                // (1, 2), offset (0.5, 0) and scale (2, 1) give (3, 2), and z is kept.
                var vertex = new Vector3((v.x + offset.x) * this.scale.x, (v.y + offset.y) * this.scale.y, v.z);
                vertices.Add(vertex);
            }
            // UVs are scaled about their average. For the corners of the unit square the centre is
            // (0.5, 0.5), and uvScale (2, 2) moves (1, 1) to (1.5, 1.5). The average divides by
            // vertexCount, which assumes one UV per vertex.
            if (this.uvScale != Vector2.one) {
                var center = Vector2.zero;
                foreach (var uvOld in mesh.uv) {
                    center += uvOld;
                }
                center = center / mesh.vertexCount;
                foreach(var uvOld in mesh.uv) {
                    var uv = new Vector2((uvOld.x - center.x) * uvScale.x + center.x, (uvOld.y - center.y) * uvScale.y + center.y);
                    uvs.Add(uv);
                    // Colours are added once per UV, which matches the vertex count only when each
                    // mesh has one UV per vertex.
                    colors.Add(color32);
                }
            }
            else {
                foreach (var uvOld in mesh.uv) {
                    uvs.Add(uvOld);
                    colors.Add(color32);
                }
            }
            foreach (var t in mesh.triangles) {
                triangles.Add(t + voff);
            }
            voff += mesh.vertexCount;
        }

        // Clearing first drops the old triangles, so a vertex array of a different length can be
        // assigned without conflicting with them.
        this.mesh.Clear();
        this.mesh.vertices = this.vertices = vertices.ToArray();
        this.mesh.uv = uvs.ToArray();
        this.mesh.colors32 = this.colors = colors.ToArray();
        this.mesh.triangles = triangles.ToArray();

        this.mesh.RecalculateBounds();

        this.meshRenderer.sharedMaterial = material;

        // Uses transform when selfTransform is null.
        var parentScale = this.selfTransform == null ? this.transform.localScale : this.selfTransform.localScale; 

        this.RightBorder = this.mesh.bounds.max.x * parentScale.x;
        this.LeftBorder = this.mesh.bounds.min.x * parentScale.x;

    }
    #endregion

    #region Private Methods
    protected override void Awake()
    {
        base.Awake();

        // Builds the mesh on Awake so the cached arrays exist before any setter calls
        // RebuildPosition or RebuildColor.
        Rebuild();
    }

    private void RebuildColor() {
        if (this.colors == null) {
            return;
        }
        var color32 = (Color32)this.color;
        // Overwrites every cached colour, and the array length stays as the last Rebuild set it.
        for (int i = 0, count = this.colors.Length; i < count; ++i) {
            this.colors[i] = color32;
        }
        this.mesh.colors32 = this.colors; // Don't call the property getter, it has to copy the whole array.
    }

    private void RebuildPosition() {
        if (this.meshes == null || this.vertices == null) {
            return;
        }
        var voff = 0;
        foreach (var mesh in this.meshes) {
            if (mesh == null) {
                continue;
            }
            
            // Walks the meshes in the same order and skips the same nulls as Rebuild, so voff
            // lands on the matching cached vertex. Only x and y are rewritten, and LeftBorder and
            // RightBorder keep the values from the last Rebuild.
            foreach (var v in mesh.vertices) {
                this.vertices[voff].x = (v.x + offset.x) * this.scale.x;
                this.vertices[voff++].y = (v.y + offset.y) * this.scale.y;
            }
        }
        this.mesh.vertices = this.vertices; // Don't call the property getter, it has to copy the whole array.
        this.mesh.RecalculateBounds();
    }

    #endregion
}
