/*
 * Drives a status-effect icon only through animator triggers. Set picks the sprite by effect type
 * and gives this animator's GameObject to every DestroyAtEnd behaviour on it. Each other public
 * method then fires one configured trigger, and SetTurn also updates the optional turn text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle.Visual
{
    public sealed class EffectIcon : MonoBehaviour
    {
        [SerializeField]
        private Animator animator;

        [SerializeField]
        private Image image;

        [SerializeField]
        private Text text;

        [SerializeField]
        private Text bonusSignText;

        [SerializeField]
        private Text bonusText;

        [SerializeField]
        private string showTrigger = "show";

        [SerializeField]
        private string activateTrigger = "activate";

        [SerializeField]
        private string bonusTrigger = "bonus";

        [SerializeField]
        private string hideTrigger = "hide";

        [SerializeField]
        private string turnTrigger = "turn";

        [SerializeField]
        private string bonusOutTrigger = "bonus_out";

        /// <summary>
        /// Exposed so a BuffIcon can be linked to this icon's animator through its
        /// AnimatorsCooperation behaviours.
        /// </summary>
        public Animator Animator { get { return animator; } }

        public int Value { get; set; }

        public int NewValue { get; set; }

        public void Set(HeroesIconsManager.IconEffectVisualType type)
        {
            image.sprite = HeroesIconsManager.Instance.GetEffectIconByEffectIconType(type);

            var destroyAtEnds = animator.GetBehaviours<DestroyAtEnd>();
            foreach (var destroyAtEnd in destroyAtEnds)
            {
                destroyAtEnd.GameObject = animator.gameObject;
            }

            switch (type)
            {
                // Do nothing.
                case HeroesIconsManager.IconEffectVisualType.Bleeding:
                case HeroesIconsManager.IconEffectVisualType.Poison:
                case HeroesIconsManager.IconEffectVisualType.Stun: break;
            }
        }

        public void SetActivate()
        {
            animator.SetTrigger(activateTrigger);
        }

        public void SetBonus(int value)
        {
            // Any negative value, such as -1 or -5, plays the bonus-out trigger; zero and positive
            // values play the plain bonus trigger.
            animator.SetTrigger(value <= -1 ? bonusOutTrigger : bonusTrigger);
        }

        public void SetTurn(int turns)
        {
            // A count of zero or below leaves both the text and the animator untouched.
            if (turns < 1)
            {
                return;
            }

            // Racalculation since our turn is divided into semi-turns for smooth turns change by players animation.
            turns = Mathf.CeilToInt(turns * 0.5f);

            // Example: 5 semi-turns gives CeilToInt(2.5) = 3 and 1 gives 1. The text is optional,
            // but the trigger fires either way.
            if (text != null)
            {
                text.text = turns.ToString();
            }

            animator.SetTrigger(turnTrigger);
        }

        public void Hide()
        {
            animator.SetTrigger(hideTrigger);
        }
    }
}
