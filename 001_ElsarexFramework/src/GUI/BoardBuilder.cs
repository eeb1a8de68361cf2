/*
 * Builds a nine-slice board mesh. Four corner, four edge and one center mesh are laid out around a
 * rectangle of the requested size: edges and center are stretched to fill it, while corners keep a
 * fixed border scale. All nine are then merged into one new Mesh. Each piece is a MeshModifier
 * that may clone its source mesh to rewrite UVs or vertex colors. Init prepares those pieces and
 * measures how far the borders reach beyond the inner rectangle. Build uses that border size, a
 * pivot and the layout to place and combine the pieces, initializing on demand after a Clear.
 */
using UnityEngine;

namespace Elsarex.Framework.GUI
{
    [System.Serializable]
    public class BoardBuilder : ScriptableObject, IPrefabStatic
    {
        #region IPrefabStatic
        public PrefabStaticEventType State { get; private set; }

        public void PrefabStaticEvent(PrefabStaticEventType prefabStaticEvent)
        {
            // An event equal to the current State is ignored, so repeated Init calls do not
            // prepare the pieces again.
            if (prefabStaticEvent == State) return;

            switch (prefabStaticEvent)
            {
                case PrefabStaticEventType.Init:
                    {
                        // success stays false when no texture is assigned, which leads to the
                        // error log below.
                        bool success = false;
                        if (texture != null)
                        {
                            // One texel in UV units; a 256x128 texture gives (1/256, 1/128).
                            // MeshModifier uses it to turn pixel offsets into UV offsets.
                            Vector2 pixelSize = new Vector2(1f / texture.width, 1f / texture.height);
                            success = leftTop.BuildClone(pixelSize);
                            // && short-circuits, so after the first piece that fails, the
                            // remaining pieces are not prepared.
                            success = success && left.BuildClone(pixelSize);
                            success = success && leftBottom.BuildClone(pixelSize);
                            success = success && rightTop.BuildClone(pixelSize);
                            success = success && right.BuildClone(pixelSize);
                            success = success && rightBottom.BuildClone(pixelSize);
                            success = success && centerTop.BuildClone(pixelSize);
                            success = success && center.BuildClone(pixelSize);
                            success = success && centerBottom.BuildClone(pixelSize);
                            // Measures the border by laying out a 10x10 inner rectangle at border
                            // scale 1 and checking how far the predicted outer bounds exceed it.
                            // An outer width of 12.5 gives borderSize.x = 2.5. This must follow
                            // BuildClone, because the layout divides by each piece's Size.
                            const float testSize = 10f;
                            Bounds trueSize = PredictedBounds(BuildCombineArray(new Vector2(testSize, testSize), 1f));
                            borderSize.x = trueSize.size.x - testSize;
                            borderSize.y = trueSize.size.y - testSize;
                        }
                        if (!success)
                        {
                            Debug.LogError(this.GetType() + " Name: " + name + " Error on Initilization!!!");
                        }
                    }
                    break;

                case PrefabStaticEventType.Clear:
                    {
                        // OnDisable destroys the clones and sets State to None, but the assignment
                        // after the switch then records Clear. Build treats any state other than
                        // Init as needing a fresh Init.
                        OnDisable();
                    }
                    break;
            }

            // Also reached after a failed Init, so State becomes Init even when the error was
            // logged.
            State = prefabStaticEvent;
        }
        #endregion

        #region Data
        /// <summary>
        /// Result of Build: the combined mesh, which the caller owns, and the inner rectangle
        /// between the borders, in the same pivot-shifted local space as the mesh.
        /// </summary>
        public struct Data
        {
            public Mesh mesh;
            public Bounds innerBound;
            public Data(Mesh mesh, Bounds innerBound)
            {
                this.mesh = mesh;
                this.innerBound = innerBound;
            }
        }

        /// <summary>
        /// worldSize is the inner rectangle, or roughly the outer size when borderCompensation
        /// subtracts the measured border. pivot is a 0–1 point with y measured upward.
        /// pivotUseOuterBound chooses whether the pivot refers to the full mesh or only the inner
        /// rectangle. borderScale scales the corners and the thickness of the edges.
        /// </summary>
        public struct Settings
        {
            public Vector2 worldSize;
            public Vector2 pivot;
            public bool pivotUseOuterBound;

            public bool borderCompensation;
            public float borderScale;

            /// <summary>
            /// Defaults: pivot measured on the outer bounds, no border compensation, border scale
            /// 1.
            /// </summary>
            public Settings(Vector2 worldSize, Vector2 pivot)
                : this(worldSize, pivot, true, false, 1f)
            {
            }

            public Settings(Vector2 worldSize, Vector2 pivot, bool pivotOuterBound, bool borderCompensation, float borderScale)
            {
                this = new Settings();
                this.worldSize = worldSize;
                this.pivot = pivot;
                this.pivotUseOuterBound = pivotOuterBound;
                this.borderCompensation = borderCompensation;
                this.borderScale = borderScale;
            }
        }
        #endregion

        #region General
        [SerializeField]
        private Texture texture = null;

        [SerializeField]
        private MeshModifier leftTop = null;
        [SerializeField]
        private MeshModifier left = null;
        [SerializeField]
        private MeshModifier leftBottom = null;
        [SerializeField]
        private MeshModifier rightTop = null;
        [SerializeField]
        private MeshModifier right = null;
        [SerializeField]
        private MeshModifier rightBottom = null;
        [SerializeField]
        private MeshModifier centerTop = null;
        [SerializeField]
        private MeshModifier center = null;
        [SerializeField]
        private MeshModifier centerBottom = null;

        /// <summary>
        /// Extra width and height the borders add around the inner rectangle at border scale 1,
        /// measured during Init.
        /// </summary>
        private Vector2 borderSize = Vector2.one;


        /// <summary>
        /// Creates a new Mesh on every call; TextBoard destroys its previous one before calling
        /// this again.
        /// </summary>
        public virtual Data Build(Settings settings)
        {
            if (State != PrefabStaticEventType.Init)
            {
                PrefabStaticEvent(PrefabStaticEventType.Init);
            }
            Vector2 pivot = settings.pivot;
            Vector2 worldSize = settings.worldSize;
            float borderScale = settings.borderScale;
            // The layout grows downward from the origin (negative y), so the pivot's y is flipped
            // to measure from the top. A pivot.y of 0 (bottom) becomes 1, one full height down.
            pivot.y = 1 - pivot.y;
            if (settings.borderCompensation)
            {
                worldSize.x -= borderSize.x * borderScale;
                worldSize.y -= borderSize.y * borderScale;
            }
            Mesh mesh = new Mesh();
            CombineInstance[] combineInstanceArray = BuildCombineArray(worldSize, borderScale);

            // Before the pivot shift the inner rectangle spans x 0..w and y 0..-h from the
            // top-left origin, hence the center (w/2, -h/2).
            Bounds innerBound = new Bounds();
            innerBound.size = worldSize;
            innerBound.center = new Vector2(worldSize.x * 0.5f, -worldSize.y * 0.5f);

            Vector4 offsetConfig;
            if (settings.pivotUseOuterBound)
            {
                // The offset is the point that lies pivot.x of the way across the outer bounds
                // from the left and pivot.y down from the top. Pivot (0,0) becomes (0,1) after the
                // flip and yields (min.x, min.y), the bottom-left corner; pivot (0.5,0.5) yields
                // the center.
                Bounds outerBound = PredictedBounds(combineInstanceArray);

                offsetConfig = new Vector4(outerBound.size.x * pivot.x, -outerBound.size.y * pivot.y, 0f, 1f);
                offsetConfig.x += outerBound.min.x;
                offsetConfig.y += outerBound.max.y;
                outerBound.center -= new Vector3(offsetConfig.x, offsetConfig.y);
            }
            else
            {
                // Pivot on the inner rectangle only, measured from the top-left origin; worldSize
                // (8,2) with pivot (0.5,0.5) gives an offset of (4,-1).
                offsetConfig = new Vector4();
                offsetConfig.x = worldSize.x * pivot.x;
                offsetConfig.y = -worldSize.y * pivot.y;
            }
            // Keeps the reported inner bounds in the same shifted space as the vertices moved
            // below.
            innerBound.center -= new Vector3(offsetConfig.x, offsetConfig.y);

            // Subtracting the offset from each piece's translation column puts the pivot point at
            // the mesh's local origin.
            for (int i = 0, iMax = combineInstanceArray.Length; i < iMax; i++)
            {
                Matrix4x4 matrix = combineInstanceArray[i].transform;
                matrix.SetColumn(3, matrix.GetColumn(3) - offsetConfig);
                combineInstanceArray[i].transform = matrix;
            }

            // Passing true merges everything into a single submesh; bounds are then recomputed
            // from the merged vertices.
            mesh.CombineMeshes(combineInstanceArray, true);
            mesh.RecalculateBounds();

            return new Data(mesh, innerBound);
        }

        /// <summary>
        /// The origin is the inner rectangle's top-left corner, with y running downward. Corners
        /// sit at the rectangle's corners with uniform border scale. Left and right edges are
        /// stretched so their native height becomes worldSize.y, top and bottom edges so their
        /// width becomes worldSize.x, and the center both ways. A worldSize.x of 8 and a centerTop
        /// Size.x of 2 give an x scale of 4. Index 0 holds the center, 1–4 the edges and 5–8 the
        /// corners.
        /// </summary>
        private CombineInstance[] BuildCombineArray(Vector2 worldSize, float borderScale)
        {
            Vector3 borderVector = new Vector3(borderScale, borderScale, 1);
            CombineInstance[] combineInstanceArray = new CombineInstance[9];
            combineInstanceArray[8] = leftTop.GetCombineInstance(Vector3.zero, borderVector);
            combineInstanceArray[7] = leftBottom.GetCombineInstance(new Vector3(0, -worldSize.y, 0), borderVector);
            combineInstanceArray[6] = rightTop.GetCombineInstance(new Vector3(worldSize.x, 0, 0), borderVector);
            combineInstanceArray[5] = rightBottom.GetCombineInstance(new Vector3(worldSize.x, -worldSize.y, 0), borderVector);
            combineInstanceArray[4] = left.GetCombineInstance(Vector3.zero, new Vector3(borderScale, worldSize.y / left.Size.y, 1));
            combineInstanceArray[3] = right.GetCombineInstance(new Vector3(worldSize.x, 0, 0), new Vector3(borderScale, worldSize.y / right.Size.y, 1));
            combineInstanceArray[2] = centerTop.GetCombineInstance(Vector3.zero, new Vector3(worldSize.x / centerTop.Size.x, borderScale, 1));
            combineInstanceArray[1] = centerBottom.GetCombineInstance(new Vector3(0, -worldSize.y, 0), new Vector3(worldSize.x / centerBottom.Size.x, borderScale, 1));

            Vector3 centerMeshSize = center.Size;
            combineInstanceArray[0] = center.GetCombineInstance(new Vector3(0, 0, 0), new Vector3(worldSize.x / centerMeshSize.x, worldSize.y / centerMeshSize.y, 1));

            return combineInstanceArray;
        }

        /// <summary>
        /// Estimates the combined bounds without building a mesh. Each piece's local bounds are
        /// scaled by the lengths of its matrix's first two columns, which is valid because
        /// GetCombineInstance builds no rotation, and moved by the translation column. The running
        /// bounds start from element 8's mesh bounds in its own local space, then every element,
        /// element 8 included, is encapsulated in its placed form.
        /// </summary>
        private Bounds PredictedBounds(CombineInstance[] combineInstanceArray)
        {
            Bounds bounds = combineInstanceArray[8].mesh.bounds;
            for (int i = 0, iMax = combineInstanceArray.Length; i < iMax; i++)
            {
                CombineInstance combineInstance = combineInstanceArray[i];
                Matrix4x4 matrix = combineInstance.transform;
                Bounds combineInstancBounds = combineInstance.mesh.bounds;

                float scaleX = matrix.GetColumn(0).magnitude;
                float scaleY = matrix.GetColumn(1).magnitude;
                Vector3 combineInstancSize = combineInstancBounds.size;
                combineInstancSize.x *= scaleX;
                combineInstancSize.y *= scaleY;
                Vector3 combineInstancCenter = combineInstancBounds.center;
                combineInstancCenter.x *= scaleX;
                combineInstancCenter.y *= scaleY;
                combineInstancBounds.center = combineInstancCenter;
                combineInstancBounds.size = combineInstancSize;
                Vector3 combineInstanceOffset = matrix.GetColumn(3);
                combineInstancBounds.center += combineInstanceOffset;

                bounds.Encapsulate(combineInstancBounds);
            }
            return bounds;
        }

        /// <summary>
        /// Releases every piece's clone; GetCombineInstance then falls back to each piece's source
        /// mesh.
        /// </summary>
        private void OnDisable()
        {
            leftTop.Destroy();
            left.Destroy();
            leftBottom.Destroy();
            rightTop.Destroy();
            right.Destroy();
            rightBottom.Destroy();
            centerTop.Destroy();
            center.Destroy();
            centerBottom.Destroy();
            State = PrefabStaticEventType.None;
        }
        #endregion
    }

    /// <summary>
    /// One slice of the board: a source mesh plus per-piece scale, offset, extension, UV remapping
    /// and tint. A private clone (meshMod) is made only when UVs or color differ from their
    /// defaults; otherwise the source mesh is used directly.
    /// </summary>
    [System.Serializable]
    public class MeshModifier
    {
        [SerializeField]
        private Mesh mesh = null;

        /// <summary>
        /// Local bounds size of the source mesh, recorded by BuildClone; it stays zero until then.
        /// </summary>
        public Vector3 Size { get; private set; }

        [SerializeField]
        private Vector3 scale = Vector3.one;
        [SerializeField]
        private Vector3 offset = Vector3.zero;
        /// <summary>
        /// World-space amount added to the piece's final size regardless of how far it is stretched
        /// (see GetCombineInstance).
        /// </summary>
        [SerializeField]
        private Vector3 extend = Vector3.zero;

        /// <summary>
        /// Point inside the mesh's UV bounding box, 0–1 per axis, around which uvScale is applied.
        /// </summary>
        [SerializeField]
        private Vector2 uvScaleAnchor = new Vector2(0.5f, 0.5f);
        [SerializeField]
        private Vector2 uvScale = Vector2.one;
        /// <summary>
        /// Shift in texels, converted to UV units with the pixel size passed to BuildClone.
        /// </summary>
        [SerializeField]
        private Vector2 uvPixelOffset = Vector2.zero;

        [SerializeField]
        private Color color = Color.white;

        private Mesh meshMod;

        public CombineInstance GetCombineInstance(Vector3 pos)
        {
            return GetCombineInstance(pos, Vector3.one);
        }

        /// <summary>
        /// The caller's scale is multiplied by this piece's own scale, then adjusted for extend.
        /// Position is pos + offset, with no rotation.
        /// </summary>
        public CombineInstance GetCombineInstance(Vector3 pos, Vector3 scale)
        {
            CombineInstance combineInstance = new CombineInstance();
            if (meshMod != null)
            {
                combineInstance.mesh = meshMod;
            }
            else
            {
                combineInstance.mesh = mesh;
            }
            scale.x *= this.scale.x;
            scale.y *= this.scale.y;
            scale.z *= this.scale.z;

            // Turns extend into a scale factor. With Size.x 2 and a combined scale of 3 the piece
            // is 6 wide; extend.x 1 gives a factor of 7/6, a final scale of 3.5 and a width of 7.
            // The x and y sizes are divided without a guard, so they must be nonzero.
            Vector3 extendScaler = new Vector3(scale.x * Size.x, scale.y * Size.y, scale.z * Size.z);
            extendScaler.x = (extendScaler.x + extend.x) / extendScaler.x;
            extendScaler.y = (extendScaler.y + extend.y) / extendScaler.y;
            scale.x *= extendScaler.x;
            scale.y *= extendScaler.y;

            // A flat mesh has zero depth, so z is only adjusted when its scaled size is nonzero.
            if (extendScaler.z != 0)
            {
                extendScaler.z = (extendScaler.z + extend.z) / extendScaler.z;
                scale.z *= extendScaler.z;
            }

            combineInstance.transform = Matrix4x4.TRS(pos + offset,
                Quaternion.identity,
                scale);

            return combineInstance;
        }

        /// <summary>
        /// Returns false and logs an error when no source mesh is set. Otherwise it drops any old
        /// clone, records Size, and clones only if UVs or color need changing.
        /// </summary>
        public bool BuildClone(Vector2 pixelSize)
        {
            if (mesh != null)
            {
                Destroy();
                if (meshMod == null)
                {
                    Size = mesh.bounds.size;
                    if ((uvScale != Vector2.one) || (uvPixelOffset != Vector2.zero))
                    {
                        CloneMesh();
                        Vector2[] uvArray = meshMod.uv;
                        // Seeding min and max from the first UV requires the mesh to have at least
                        // one UV.
                        Vector2 uvMin = uvArray[0];
                        Vector2 uvMax = uvArray[0];
                        for (int i = 0, iMax = uvArray.Length; i < iMax; i++)
                        {
                            Vector2 uv = uvArray[i];
                            uvMin = Vector2.Min(uvMin, uv);
                            uvMax = Vector2.Max(uvMax, uv);
                        }
                        // Anchor inside the UV bounding box. For UVs spanning 0..1 an anchor of
                        // 0.5 gives 0.5, and a uvScale of 0.5 then maps them to 0.25..0.75 before
                        // the texel shift is added.
                        Vector2 uvAnchor = new Vector2(Mathf.Lerp(uvMin.x, uvMax.x, uvScaleAnchor.x), Mathf.Lerp(uvMin.y, uvMax.y, uvScaleAnchor.y));
                        // A uvPixelOffset.x of 2 on a 256-wide texture gives 2/256 = 0.0078125 in
                        // UV.
                        Vector2 uvPixelOffsetNoramlized = new Vector2(pixelSize.x * uvPixelOffset.x, pixelSize.y * uvPixelOffset.y);
                        for (int i = 0, iMax = uvArray.Length; i < iMax; i++)
                        {
                            Vector2 uv = uvArray[i];
                            Vector2 scaled = uv - uvAnchor;
                            scaled.x *= uvScale.x;
                            scaled.y *= uvScale.y;
                            uvArray[i] = uvAnchor + scaled + uvPixelOffsetNoramlized;
                        }
                        meshMod.uv = uvArray;
                    }

                    // Non-white tint. If the mesh has no vertex colors, every vertex gets the
                    // tint; otherwise existing colors are multiplied by it component-wise.
                    if (color != Color.white)
                    {
                        CloneMesh();
                        Color[] colorArray = meshMod.colors;
                        if (colorArray.Length == 0)
                        {
                            colorArray = new Color[meshMod.vertexCount];
                            for (int i = 0, iMax = colorArray.Length; i < iMax; i++)
                            {
                                colorArray[i] = color;
                            }
                        }
                        else
                        {
                            for (int i = 0, iMax = colorArray.Length; i < iMax; i++)
                            {
                                colorArray[i] *= color;
                            }
                        }
                        meshMod.colors = colorArray;
                    }
                }
                return true;
            }
            else
            {
                Debug.LogError(this.GetType() + " Mesh Is NULL");
            }

            return false;
        }

        /// <summary>
        /// Clearing the reference makes GetCombineInstance use the source mesh again.
        /// </summary>
        public void Destroy()
        {
            GameObject.DestroyImmediate(meshMod);
            meshMod = null;
        }

        /// <summary>
        /// Clones at most once while meshMod is set, so UV and color changes both land on the same
        /// copy. MarkDynamic tells Unity the copy's buffers may be updated often.
        /// </summary>
        private void CloneMesh()
        {
            if (meshMod == null)
            {
                meshMod = GameObject.Instantiate(mesh);
                meshMod.MarkDynamic();
            }
        }
    }
}
