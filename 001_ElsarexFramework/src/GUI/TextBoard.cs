/*
 * Displays a board mesh built by a shared BoardBuilder, with a dynamic text object as a child
 * placed inside the board's inner area by an anchor. Build creates the text and calls Resize.
 * Resize rebuilds the mesh, repositions the text and fits an optional BoxCollider to the mesh
 * bounds.
 */
using UnityEngine;

namespace Elsarex.Framework.GUI
{
    [RequireComponent(typeof(MeshRenderer))]
    [RequireComponent(typeof(MeshFilter))]
    public class TextBoard : MonoCachedGeneric<TextBoard>, IPrefabStatic
    {
        [SerializeField]
        private BoardBuilder boardBuilder = null;

        [SerializeField]
        private bool useBoxCollider = false;
        private BoxCollider boxCollider = null;

        [SerializeField, HideInInspector]
        private Mesh boardMesh = null;
        [SerializeField, HideInInspector]
        private MeshFilter meshFilter = null;

        [SerializeField, HideInInspector]
        private Vector2 textAnchor = Vector2.zero;
        [field: SerializeField, HideInInspector]
        public FontGeneratorDynamic Text { get; private set; }

        public Bounds OuterBounds { get; private set; }

        #region Mono LifeCycle
        /// <summary>
        /// Makes sure the builder asset is initialized, and reuses or adds a BoxCollider when
        /// useBoxCollider is set.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            meshFilter = gameObject.GetComponent<MeshFilter>();

            if (boardBuilder.State != PrefabStaticEventType.Init)
            {
                boardBuilder.PrefabStaticEvent(PrefabStaticEventType.Init);
            }

            if (useBoxCollider)
            {
                boxCollider = gameObject.GetComponent<BoxCollider>();
                if (boxCollider == null)
                {
                    boxCollider = gameObject.AddComponent<BoxCollider>();
                }
            }
        }
        #endregion

        #region Initilize
        public virtual void Build<FontPath>(FontGenerator.Settings textSettings, Vector3 worldPos, BoardBuilder.Settings settings) where FontPath : IPrefabStaticPath, new()
        {
            textAnchor = textSettings.anchor;
            Text = FontGeneratorDynamic.Build<FontPath>(textSettings);
            AddChild(Text.selfTransform);
            Resize(settings);
            selfTransform.position = worldPos;
        }

        /// <summary>
        /// Uses Text, so Build must have run first. Calling OnDestroy releases the previous board
        /// mesh, since each builder Build returns a new one.
        /// </summary>
        public virtual void Resize(BoardBuilder.Settings settings)
        {
            OnDestroy();
            BoardBuilder.Data buildData = boardBuilder.Build(settings);
            boardMesh = buildData.mesh;
            meshFilter.mesh = boardMesh;
            // The text goes at innerBound.min plus the inner size times the anchor. An inner size
            // of (8,2) with anchor (0.5,0.5) puts it 4 right and 1 up from the min corner, nudged
            // slightly toward negative z off the board plane.
            Vector3 textOffset = buildData.innerBound.max - buildData.innerBound.min;
            Text.selfTransform.localPosition = (new Vector3(
                textOffset.x * textAnchor.x,
                textOffset.y * textAnchor.y,
                -0.0001f)
                + buildData.innerBound.min);

            // These are local-space bounds, matching the local center and size a BoxCollider
            // takes.
            OuterBounds = this.boardMesh.bounds;
            if (useBoxCollider)
            {
                boxCollider.center = OuterBounds.center;
                boxCollider.size = OuterBounds.size;
            }
        }
        #endregion

        #region IPrefabStatic
        /// <summary>
        /// Events go to the builder asset itself, so a Clear here also releases clones used by any
        /// other board that references the same asset.
        /// </summary>
        void IPrefabStatic.PrefabStaticEvent(PrefabStaticEventType prefabStaticEvent)
        {
            boardBuilder.PrefabStaticEvent(prefabStaticEvent);
        }
        #endregion

        protected virtual void OnDestroy()
        {
            Destroy(boardMesh);
        }
    }
}
