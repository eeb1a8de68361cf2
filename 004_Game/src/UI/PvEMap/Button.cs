/*
 * Implements a map button that raises Click only when the pointer position falls inside its
 * BoxCollider2D bounds. On a valid press it swaps the Image to pressedSprite, and on any release
 * it restores the sprite captured in Start. Start caches the canvas, collider and image that
 * IsValidEvent relies on, and disables any standard UI Button on the object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace UI.PvEMap
{
    [RequireComponent(typeof(BoxCollider2D))]
    [RequireComponent(typeof(Image))]
    public class Button : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        private Canvas canvas;
        private BoxCollider2D collider;
        private Image image;
        private Sprite normalSprite;
        [SerializeField] private Sprite pressedSprite;

        /// <summary>
        /// Starts as an empty delegate, so click() can be invoked without a null check even after
        /// every subscriber is removed.
        /// </summary>
        private UnityAction click = () => { };
        public event UnityAction Click
        {
            add { click += value; }
            remove { click -= value; }
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            if (!IsValidEvent(eventData))
                return;
            click();
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            if (!IsValidEvent(eventData))
                return;
            if (image && pressedSprite)
                image.sprite = pressedSprite;
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            // Release does not check position, so the sprite resets even when the pointer ends
            // outside the button.
            if (image && normalSprite)
                image.sprite = normalSprite;
        }

        private bool IsValidEvent(PointerEventData eventData)
        {
            Vector2 point;
            // Converts the screen point to canvas-local space using the canvas camera, then back
            // to world space, so it can be compared with the collider's world bounds.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, eventData.position, canvas.worldCamera, out point);
            point = canvas.transform.TransformPoint(point);
            Bounds bounds = collider.bounds;
            if (!bounds.Contains(new Vector3(point.x, point.y, collider.bounds.min.z))) // instead of bounds.Contains (Vector2 point) because z filed is not tested in that function
                return false;
            return true;
        }

        void Start()
        {
            canvas = UIHelper.FindParent<Canvas>(gameObject);
            collider = GetComponent<BoxCollider2D>();
            image = GetComponent<Image>();
            normalSprite = image.sprite;

            // disable Button component
            var mapButton = GetComponent<UnityEngine.UI.Button>();
            if (mapButton)
                mapButton.enabled = false;
        }
    }

}
