/*
 * Shows a buff icon that flies toward a target. Set takes its sprite from the HeroesIconsManager
 * singleton and gives the effect icon's Animator and this animator's own GameObject to the
 * state-machine behaviours on this animator. It then fires the show trigger and starts a coroutine
 * that, one frame later, writes the target's world x and y into the animator's float parameters.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle.Visual
{
    public sealed class BuffIcon : MonoBehaviour
    {
        [SerializeField]
        private Animator animator;

        [SerializeField]
        private Image image;

        [SerializeField]
        private string showTrigger = "show";

        [SerializeField]
        private string xParameter = string.Empty;

        [SerializeField]
        private string yParameter = string.Empty;

        /// <summary>
        /// Set stores this flag and SetPosition reads it one frame later; when true the icon also
        /// jumps to the target instead of moving only through the animator parameters.
        /// </summary>
        private bool applyTargetPositionImmidiate;

        public void Set(HeroesIconsManager.IconEffectVisualType type, Animator effectIconAnimator,
            Transform targetPosition, bool applyTargetPositionImmidiate = false)
        {
            image.sprite = HeroesIconsManager.Instance.GetEffectIconByEffectIconType(type);
            this.applyTargetPositionImmidiate = applyTargetPositionImmidiate;

            var animatorsCooperations = animator.GetBehaviours<AnimatorsCooperation>();

            foreach (var animatorsCooperation in animatorsCooperations)
            {
                animatorsCooperation.AnotherAnimator = effectIconAnimator;
            }

            var destroyAtEnds = animator.GetBehaviours<DestroyAtEnd>();
            foreach (var destroyAtEnd in destroyAtEnds)
            {
                destroyAtEnd.GameObject = animator.gameObject;
            }

            // The coroutine yields before its first step, so the show trigger below is set before
            // the target position is sampled on the next frame.
            StartCoroutine(SetPosition(targetPosition));

            animator.SetTrigger(showTrigger);
        }

        private System.Collections.IEnumerator SetPosition(Transform targetPosition)
        {
            yield return null;

            var position = targetPosition.position;
            animator.SetFloat(xParameter, position.x);
            animator.SetFloat(yParameter, position.y);

            // Only x and y go to the animator, but the immediate jump copies the full position, z
            // included.
            if (applyTargetPositionImmidiate)
            {
                transform.position = position;
            }
        }
    }
}
