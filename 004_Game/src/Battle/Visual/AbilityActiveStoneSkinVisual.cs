/*
 * Plays the stone-skin ability. OnShow clears leftovers, builds glow, cyclone and dust containers
 * at the caster, and builds an inactive shield over each affected hero. Update advances a timer
 * and reveals the shields once it passes shieldsShowDelay. After animationTotalTime it destroys
 * everything, disables itself and deactivates. Cancelling also destroys everything.
 */
using Core;

using System.Collections.Generic;

using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveStoneSkinVisual : AbilityActiveIdleVisual
    {
        [SerializeField]
        protected Transform iconGlowPrefab;

        [SerializeField]
        protected Transform iconInnerGlowPrefab;

        [SerializeField]
        protected Transform cyclonPrefab;

        [SerializeField]
        protected Transform dustPuffPrefab;

        [SerializeField]
        protected Transform shieldPrefab;

        [SerializeField]
        protected float snowFallHeight;

        [SerializeField]
        protected float animationTotalTime = 3;

        [SerializeField]
        protected float shieldsShowDelay = 2f;

        [SerializeField]
        protected float shieldPrefabBaseAnimationScale = 1;

        /// <summary>
        /// Holds the shields built in OnShow so Update can reveal them; DestroyObjects clears the
        /// list.
        /// </summary>
        protected List<Transform> shields = new List<Transform>(4);
        protected float currentAnimationTotalTime;
        protected bool shieldsShowed = false;

        public HeroIcon CasterHero { get; set; }

        public List<HeroIcon> AffectedHeroes { get; set; }

        protected override void OnShow()
        {
            DestroyObjects();
            base.OnShow();

            //enable updates
            enabled = true;

            //show particles
            if (CasterHero != null)
                Point = AbilityVisual.PositionOfHeroIcon(CasterHero);

            var position = Point;
            position.z += depthOffset;
            BuildContainer(position, iconGlowPrefab);
            BuildContainer(position, iconInnerGlowPrefab);
            BuildContainer(position, cyclonPrefab);
            BuildContainer(position, dustPuffPrefab);

            if (AffectedHeroes != null)
                foreach (var h in AffectedHeroes)
                    if (h != null)
                    {
                        position = h.Position;
                        position.z += depthOffset;
                        var shield = BuildContainer(position, shieldPrefab);

                        // Each shield stays hidden until Update passes shieldsShowDelay, and null
                        // entries in AffectedHeroes get no shield.
                        shield.gameObject.SetActive(false);
                        shields.Add(shield);
                    }
        }

        protected override void OnCancel()
        {
            base.OnCancel();
            DestroyObjects();
        }

        /// <summary>
        /// Update runs only while the component is enabled, which OnShow turns on and the end
        /// branch turns off.
        /// </summary>
        protected virtual void Update()
        {
            currentAnimationTotalTime += Time.deltaTime;

            // shieldsShowed makes the reveal happen once; with default values the shields appear
            // after 2 seconds and everything ends after 3.
            if (currentAnimationTotalTime > shieldsShowDelay && !shieldsShowed)
            {
                shieldsShowed = true;
                foreach (var s in shields)
                    s.gameObject.SetActive(true);
            }

            if (currentAnimationTotalTime > animationTotalTime)
            {
                DestroyObjects();
                enabled = false;
                OnDeactivate();
            }
        }

        /// <summary>
        /// Also resets the timer and the reveal flag, so OnShow can start a fresh run after a
        /// cancel or a completed run.
        /// </summary>
        private void DestroyObjects()
        {
            DestroyContainers();
            shields.Clear();
            currentAnimationTotalTime = 0;
            shieldsShowed = false;
        }
    }
}
