// Stand-in for Unity's GraphicRaycaster and CanvasScaler (UnityEngine.UI): the canvas raycaster finds no
// graphics, since nothing is drawn; the scaler holds the reference resolution.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        // An overlay canvas needs no camera; the others use the canvas's camera.
        public override Camera eventCamera
        {
            get
            {
                Canvas canvas = GetComponent<Canvas>();
                if (canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                    return null;
                return canvas.worldCamera;
            }
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }

    [RequireComponent(typeof(Canvas))]
    [ExecuteInEditMode]
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800f, 600f);

        public Vector2 referenceResolution
        {
            get { return m_ReferenceResolution; }
            set { m_ReferenceResolution = value; }
        }
    }
}
