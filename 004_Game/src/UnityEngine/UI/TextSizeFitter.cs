/*
 * Resizes its RectTransform to the attached Text's preferred width and/or height, on whichever
 * axes are enabled. Resizing runs when an axis flag changes, when the layout system asks this
 * element for its inputs, and when the Text marks its layout dirty. That dirty-layout callback is
 * registered in Awake and registered again on enable. The resulting size is reported back as both
 * minimum and preferred size with no flexibility. After each resize the nearest ancestor
 * SmartContentSizeFitter is told to update.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent (typeof(RectTransform)), RequireComponent(typeof(Text))]
    public class TextSizeFitter : UIBehaviour, ILayoutElement
    {
        [SerializeField] private bool horizontal;
        [SerializeField] private bool vertical;

        private Text text = null;
        /// <summary>
        /// Hides Component.transform; Awake and UpdateState fill it with the same transform cast to
        /// RectTransform.
        /// </summary>
        private RectTransform transform = null;

        public bool Horizontal {

            get {
                return horizontal;
            }

            set {

                if(horizontal != value) {

                    horizontal = value;
                    UpdateSize();
                }
            }
        }

        public bool Vertical {

            get {
                return vertical;
            }

            set {

                if(vertical != value) {

                    vertical = value;
                    UpdateSize();
                }
            }
        }

        protected override void Awake()  {
            base.Awake();

            text = GetComponent<Text>();
            text.RegisterDirtyLayoutCallback(UpdateSize);

            transform = base.transform as RectTransform;
        }

        protected override void OnDestroy() {
            base.OnDestroy();

            if(text != null) {

                text.UnregisterDirtyLayoutCallback(UpdateSize);
            }
        }

        protected override void OnEnable() {
            base.OnEnable();

            UpdateState();
        }

        protected override void OnDisable() {
            base.OnDisable();
        }

        private void UpdateState() {

            if(text == null) {

                text = GetComponent<Text>();
                text.RegisterDirtyLayoutCallback(UpdateSize);

                transform = base.transform as RectTransform;

            } else {
                // Removing before adding keeps a single registration of UpdateSize when OnEnable
                // runs repeatedly.
                text.UnregisterDirtyLayoutCallback(UpdateSize);
                text.RegisterDirtyLayoutCallback(UpdateSize);
            }
        }

        // Обновление размера SmartContentSizeFitter
        private void UpdateSmartContentSizeFitter() {

            var parent = transform.parent;

            // Climbs from the parent upward and stops at the first SmartContentSizeFitter,
            // scheduling its UpdateSize by name through Invoke.
            do {

                var component = parent.GetComponent<SmartContentSizeFitter>();

                if(component != null) {

                    component.Invoke("UpdateSize", 0f);
                    break;
                }

                parent = parent.parent;

            } while(parent != null);
        }

        private void UpdateSize() {

            // With both axes off, the size is left as set elsewhere and no ancestor is notified.
            if(!vertical && !horizontal) {

                return;
            }

            // Only enabled axes change. With horizontal on, a preferred width of 120 and a
            // sizeDelta of (50, 30), the result is (120, 30).
            transform.sizeDelta = new Vector2(horizontal ? text.preferredWidth : transform.sizeDelta.x, vertical ? text.preferredHeight : transform.sizeDelta.y);
            UpdateSmartContentSizeFitter();
        }

            #region ILayoutElement
        void ILayoutElement.CalculateLayoutInputHorizontal() {

            if(horizontal == true) {

                UpdateSize();
            }
        }

        void ILayoutElement.CalculateLayoutInputVertical() {

            if(vertical == true) {

                UpdateSize();
            }
        }

        /// <summary>
        /// Zero flexibility keeps layout groups from stretching this element beyond the text's
        /// size.
        /// </summary>
        float ILayoutElement.flexibleHeight {
            get {

                return 0f;
            }
        }

        float ILayoutElement.flexibleWidth {
            get {

                return 0f;
            }
        }
            
        int ILayoutElement.layoutPriority {
            get {

                return 0;
            }
        }
        

        /// <summary>
        /// Min and preferred sizes both mirror the current sizeDelta, which UpdateSize sets to the
        /// text's preferred size on enabled axes.
        /// </summary>
        float ILayoutElement.minHeight {
            get {

                return transform.sizeDelta.y;
            }
        }

        float ILayoutElement.minWidth {
            get {

                return transform.sizeDelta.x;
            }
        }

        float ILayoutElement.preferredHeight {
            get {

                return transform.sizeDelta.y;
            }
        }

        float ILayoutElement.preferredWidth {
            get {

                return transform.sizeDelta.x;
            }
        }
            #endregion
    }
}
