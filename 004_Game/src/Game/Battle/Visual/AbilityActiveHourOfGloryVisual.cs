/*
 * Shows mana being handed out. An icon and bubbles appear at the caster. For each affected hero, a
 * bottle plays beside the caster while mana effects play at that hero. The bottle set depends on
 * the hero's horizontal distance from the caster, and the hero receives its mana when the bottle
 * animation reaches a state end. One grabber collects and plays all spawned animations; after
 * animationTime the containers are destroyed and OnDeactivate is called.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityActiveHourOfGloryVisual : AbilityActiveIdleVisual
    {
        [SerializeField]
        Transform iconPrefab;
        [SerializeField]
        Transform iconBabblesPrefab;
        [SerializeField]
        Transform bottleNearPrefab;
        [SerializeField]
        Transform bottleMiddlePrefab;
        [SerializeField]
        Transform bottleFarPrefab;
        [SerializeField]
        Transform manaNearPrefab;
        [SerializeField]
        Transform manaMiddlePrefab;
        [SerializeField]
        Transform manaFarPrefab;
        [SerializeField]
        Transform manaEffectNearPrefab;
        [SerializeField]
        Transform manaEffectMiddlePrefab;
        [SerializeField]
        Transform manaEffectFarPrefab;

        [SerializeField]
        float originalIconPositionX = -4;
        [SerializeField]
        float farDistanceLimit = 5f;
        [SerializeField]
        float middleDistanceLimit = 2.5f;
        [SerializeField]
        float animationsOffset = -1f;
        [SerializeField]
        float animationTime = 4f;

        private AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();

        public HeroIcon CasterHero { get; set; }
        public List<HeroIcon> AffectedHeroes { get; set; }
        /// <summary>
        /// Index-aligned with AffectedHeroes: Mana[i] is the amount hero i receives, so the list
        /// needs at least as many entries.
        /// </summary>
        public List<int> Mana { get; set; }

        protected override void OnShow()
        {
            base.OnShow();

            // Without a caster the method returns before anything is built or timed.
            if (CasterHero == null)
            {
                Debug.LogWarning("Ability visual HourOfGlory CasterHero is NULL");
                return;
            }

            // icon on start position
            Vector3 startIconPosition = PositionOfHeroIcon(CasterHero);
            startIconPosition.z += depthOffset;
            Transform iconContainer = BuildContainer(startIconPosition, iconPrefab, true);
            grabber.GrabAnimationsFromObject(iconContainer.gameObject, true);

            Transform iconBabblesContainer = BuildContainer(startIconPosition, iconBabblesPrefab, true);
            grabber.GrabAnimationsFromObject(iconBabblesContainer.gameObject, true);

            // mana
            for (int i = 0; i < AffectedHeroes.Count; i++)
            {
                HeroIcon heroIcon = AffectedHeroes[i];
                int manaReceive = Mana[i];

                Vector3 position = PositionOfHeroIcon(heroIcon);
                position.z += depthOffset;

                float distance = position.x - startIconPosition.x;
                float absDistance = Mathf.Abs(distance);

                Transform bottlePrefab = null, manaPrefab = null, manaEffectPrefab = null;

                // Strict limits pick the set. With the defaults 5 and 2.5, a hero 6 units away
                // gets the far set, 3 units away the middle set, and exactly 2.5 units away the
                // near set.
                if (absDistance > farDistanceLimit)
                {
                    bottlePrefab = bottleFarPrefab;
                    manaPrefab = manaFarPrefab;
                    manaEffectPrefab = manaEffectFarPrefab;
                }
                else if (absDistance > middleDistanceLimit)
                {
                    bottlePrefab = bottleMiddlePrefab;
                    manaPrefab = manaMiddlePrefab;
                    manaEffectPrefab = manaEffectMiddlePrefab;
                }
                else
                {
                    bottlePrefab = bottleNearPrefab;
                    manaPrefab = manaNearPrefab;
                    manaEffectPrefab = manaEffectNearPrefab;
                }

                // The bottle sits on the hero's side of the caster. With originalIconPositionX -4,
                // a hero to the right puts it at caster x + 4 and a hero to the left at x - 4. A
                // distance of zero counts as the right side.
                Transform bottleContainer = BuildContainer(new Vector3(startIconPosition.x - (distance < 0 ? -originalIconPositionX : originalIconPositionX), startIconPosition.y, startIconPosition.z),
                                                           bottlePrefab, true);
                // Bottles for heroes to the left are mirrored horizontally.
                if (distance < 0)
                    bottleContainer.localScale = new Vector3(-1, 1, 1);

                grabber.GrabAnimationsFromObject(bottleContainer.gameObject, true);
                // Only active animators are searched, and the loop stops at the first one carrying
                // a state-end listener, so each hero is paid once.
                Animator[] anim = bottleContainer.gameObject.GetComponentsInChildren<Animator>(false);

                foreach (Animator a in anim)
                {
                    AnimatorStateEndListener asel = a.GetBehaviour<AnimatorStateEndListener>();
                    if (asel != null)
                    {
                        asel.OnStateEnd += delegate
                        {
                            // heroIcon and manaReceive are declared inside the loop body, so each
                            // handler keeps its own hero and amount.
                            heroIcon.ReceiveMana(manaReceive);
                        };

                        break;
                    }
                }

                Transform manaContainer = BuildContainer(position, manaPrefab, true);
                grabber.GrabAnimationsFromObject(manaContainer.gameObject, true);

                Transform manaEffectContainer = BuildContainer(position, manaEffectPrefab, true);
                grabber.GrabAnimationsFromObject(manaEffectContainer.gameObject, true);
            }

            // Playback starts only after every container has been grabbed.
            grabber.PlayGrabbedAnimations(this, 1, animationsOffset);

            StartCoroutine(InvokeActionAfterDelay(animationTime, delegate
            {
                DestroyContainers();
                OnDeactivate();
            }));
        }
    }
}
