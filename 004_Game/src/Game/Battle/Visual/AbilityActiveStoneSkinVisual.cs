/*
 * Shows a stone-skin buff. OnShow clears anything left from an earlier show, enables the
 * component, and builds four glow and dust effects at the caster plus one hidden shield per
 * affected hero. Update then advances a shared timer and reveals all shields once after
 * shieldsShowDelay. After animationTotalTime it clears everything, disables itself and calls
 * OnDeactivate. DestroyObjects resets the timer, the shield list and the flag, so each show starts
 * from zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Battle.Visual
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
        protected float animationTotalTime = 3f;
        [SerializeField]
        protected float shieldsShowDelay = 2f;
        [SerializeField]
        protected float shieldPrefabBaseAnimationScale = 1f;
        [SerializeField]
        protected float snowFallHeight = 0f;

        protected float currentAnimationTotalTime;
        /// <summary>
        /// Holds only the shields built in the current show; DestroyObjects clears it.
        /// </summary>
        protected List<Transform> shields = new List<Transform>(4);
        protected bool shieldsShowed;

        public HeroIcon CasterHero { get; set; }
        public List<HeroIcon> AffectedHeroes { get; set; }

        protected override void OnShow()
        {
            DestroyObjects();
            base.OnShow();
            // Update runs only while the component is enabled, and it disables itself when the
            // animation ends.
            enabled = true;

            if (CasterHero != null)
            {
                Point = PositionOfHeroIcon(CasterHero);
            }

            var position = Point;
            position.z += depthOffset;
            BuildContainer(position, iconGlowPrefab, false);
            BuildContainer(position, iconInnerGlowPrefab, false);
            BuildContainer(position, cyclonPrefab, false);
            BuildContainer(position, dustPuffPrefab, false);

            // Null entries and a null list are skipped. Each shield starts inactive until Update
            // reveals it.
            if (AffectedHeroes != null)
            {
                foreach (var affectedHero in AffectedHeroes)
                {
                    if (affectedHero != null)
                    {
                        position = affectedHero.Position;
                        position.z += depthOffset;
                        Transform shield = BuildContainer(position, shieldPrefab, false);
                        shield.gameObject.SetActive(false);
                        shields.Add(shield);
                    }

                }
            }
        }

        protected override void OnCancel()
        {
            base.OnCancel();
            DestroyObjects();
        }

        protected virtual void Update()
        {
            currentAnimationTotalTime += Time.deltaTime;

            // With the defaults, the shields appear once the timer passes 2 s and everything is
            // removed once it passes 3 s. shieldsShowed stops the reveal from repeating on later
            // frames.
            if (currentAnimationTotalTime > shieldsShowDelay && !shieldsShowed)
            {
                shieldsShowed = true;
                foreach (var shield in shields)
                {
                    shield.gameObject.SetActive(true);
                }
            }

            if (currentAnimationTotalTime > animationTotalTime)
            {
                DestroyObjects();
                enabled = false;
                OnDeactivate();
            }
        }

        private void DestroyObjects()
        {
            DestroyContainers();
            // Clearing drops the references so a later Update cannot re-enable shields from an
            // earlier show.
            shields.Clear();
            currentAnimationTotalTime = 0f;
            shieldsShowed = false;
        }
    }
}
