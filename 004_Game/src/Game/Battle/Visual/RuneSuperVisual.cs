/*
 * Visual for the super rune: it stays hidden at zero scale, 15 units further toward negative z,
 * until activation. It then instantiates its effect, recolors sprites to the class of the rune
 * that activated it, plays its animations and a sound, and destroys itself after 5 seconds. It
 * also supplies the activation timings and the cell-selection delay used for super activations.
 */
namespace Game.Battle.Visual
{
    using System.Collections;
    using Match3.Common;
    using Match3.Runes;

    using UnityEngine;

    public class RuneSuperVisual : RuneVisual
    {
        [SerializeField]
        protected Transform visualPrefab;

        protected Transform visual;

        private HeroClass activationRuneClass;

        protected AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();

        public override float GetEmergenceDuration()
        {
            return SingletonMonoBehaviour<RuneAnimationSettings>.Instance.SuperRuneSettings.ShowDuration;
        }

        /// <summary>
        /// A mixture destroyer flagged as double super purge gets ActivationDoubleSuperDuration;
        /// any other destroyer, null included, gets ActivationDuration, which the visual duration
        /// below always uses.
        /// </summary>
        public override float GetDestroyDuration(object destroyer, int distanceFromCenter)
        {
            var mixutre = destroyer as RuneMixtureVisual;

            if (mixutre != null && mixutre.IsSuperPurgeWithSuperPurge)
            {
                return SingletonMonoBehaviour<RuneAnimationSettings>.Instance.SuperRuneSettings.ActivationDoubleSuperDuration;
            }
            return SingletonMonoBehaviour<RuneAnimationSettings>.Instance.SuperRuneSettings.ActivationDuration;
        }

        public override float GetDestroyDurationVisual(object destroyer, int distanceFromCenter)
        {
            return SingletonMonoBehaviour<RuneAnimationSettings>.Instance.SuperRuneSettings.ActivationDuration;
        }

        /// <summary>
        /// The delay grows linearly with distance from the center. For a double purge the distance
        /// is multiplied by 7, so distance 2 gives SelectionDoubleSuperStartDelay plus 14 times
        /// SelectionDoubleSuperDelayForDistance; otherwise distance 2 gives SelectionStartDelay
        /// plus twice SelectionDelayForDistance. The destroyer and self arguments are not read.
        /// </summary>
        public static float GetCellSelectionDelay(int distanceFromCenter, bool isDoublePurge, RuneVisual destroyer, RuneVisual self)
        {
            float additionalDelay = 0f;

            var settings = SingletonMonoBehaviour<RuneAnimationSettings>.Instance.SuperRuneSettings;

            if (isDoublePurge)
            {
                float delta = 0f;
                float overide = 7;
                additionalDelay = settings.SelectionDoubleSuperStartDelay + settings.SelectionDoubleSuperDelayForDistance * (delta + overide * distanceFromCenter);
            }
            else
            {
                additionalDelay = settings.SelectionStartDelay + settings.SelectionDelayForDistance * distanceFromCenter;
            }
            return additionalDelay;
        }

        protected override void Awake()
        {
            this.transform.position += new Vector3(0f, 0f, -15f);

            this.Initialize();
        }

        protected override void Initialize()
        {
            this.transform.localScale = Vector3.zero;
        }

        public override void PlayEmergence(Vector3 position, float delay = 0f)
        {
        }

        protected override void PlayDestroyInternal(object destroyer, int distanceFromCenter)
        {
            // The activation class is read before the coroutine starts and is used later for
            // sprite replacement; this.rune must be a RuneSuper with an ActivationRune.
            this.activationRuneClass = (this.rune as RuneSuper).ActivationRune.Class;
            this.StartCoroutine(this.DestroyAnimation(destroyer, distanceFromCenter));
        }

        private IEnumerator DestroyAnimation(object destroyer, int distanceFromCenter)
        {
            yield return new WaitForSeconds(this.GetPreDestroyDuration(destroyer, distanceFromCenter));

            this.visual = Instantiate(this.visualPrefab);
            this.visual.SetParent(this.transform, false);
            this.grabber.GrabAnimationsFromObject(this.gameObject, true, 0f);


            var replacers = this.gameObject.GetComponentsInChildren<RunesSpritesReplacer>(true);

            foreach (var i in replacers)
            {
                i.ApplyReplace(this.activationRuneClass);
            }

            // One frame passes before the grabbed animations play and another before scaling to
            // one, so the effect appears already running.
            yield return null;

            this.grabber.PlayGrabbedAnimations(this, 1f, -1f, 0f);
            Sounds.PlaySound("combat_activate_super", 0.75f, 0.35f);

            yield return null;

            this.transform.localScale = Vector3.one;

            yield return new WaitForSeconds(5f);

            Destroy(this.gameObject);
        }


        public void PlayMerge(RuneVisual anotherRune, RuneVisual centerRune)
        {
        }

        private IEnumerator Merge(RuneVisual anotherRune, RuneVisual centerRune)
        {
            yield break;
        }
    }
}
