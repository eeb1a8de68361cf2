/*
 * Fits a Text inside its parent RectTransform, minus padding, by scaling from the unwrapped
 * preferred size and offsetting its position. It recomputes on enable, on a parent change and from
 * LateUpdate whenever the string changes, in edit mode too.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    [ExecuteInEditMode]
    [RequireComponent (typeof(Text))]
    public class TextSizeHorizontalFitter : UIBehaviour {
        private Text componentText;
        private string lastText;

        [SerializeField] private Vector2 textOffset = new Vector2(0f, -8f);
        [SerializeField] private Vector2 textOffsetFixer = new Vector2(0f, 1f);
        [SerializeField] private float padding = 10f;

        public Text Text {
            get {
                
                if(componentText == null) {
                    
                    componentText = GetComponent<Text>();
                }
                
                return componentText;
            }
        }

        protected override void OnEnable() {
            base.OnEnable();
            UpdateState();
        }

        protected override void OnTransformParentChanged() {
            base.OnTransformParentChanged();
            UpdateState();
        }

        private void LateUpdate() {

            if(lastText != Text.text) {

                lastText = Text.text;
                UpdateState();
            }
        }

        private void UpdateState() {

            var transform = base.transform as RectTransform;

            if(transform == null) {

                return;
            }

            var transformParent = transform.parent as RectTransform;

            if(transformParent == null) {

                return;
            }

            Vector2 size = new Vector2(transformParent.sizeDelta.x - padding, transformParent.sizeDelta.y - padding);

            // Overflow makes preferredWidth the width of the unwrapped line that the scale is
            // based on.
            Text.horizontalOverflow = HorizontalWrapMode.Overflow;

            if(Text.preferredWidth > 0.001f) {

                // Example: a parent width of 210, padding 10 and preferred width 100 give scale 2
                // and width 200. Height becomes preferredHeight * 2, capped at the parent height
                // minus 10. Position becomes (0, -8) + (0, 1) * 0.5 = (0, -7.5).
                float scale = size.x / Text.preferredWidth;

                transform.anchoredPosition = textOffset + (textOffsetFixer * (1f / scale));
                transform.sizeDelta = new Vector2(Mathf.Min(Text.preferredWidth * scale, size.x), Mathf.Min(Text.preferredHeight * scale, size.y));
            } else {

                // Empty or zero-width text would divide by zero, so the rect collapses instead.
                transform.sizeDelta = Vector2.zero;
            }
        }
    }
}
