/*
 * Plays an ice-shield cast. Once the inherited show delay ends, it places whirlwind, dust and
 * snowfall effects at the caster and a shrunken shield effect on each affected hero. It then plays
 * the shields' grabbed animations and removes everything after a fixed time. Point comes from
 * CasterHero when one is set; otherwise the Point assigned before activation is used.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Battle.Visual
{
    public class AbilityActiveIceShieldVisual : AbilityActiveIdleVisual
    {
        [SerializeField]
        protected Transform cyclonPrefab;

        [SerializeField]
        protected Transform dustPuffPrefab;

        [SerializeField]
        protected Transform shieldPrefab;

        [SerializeField]
        protected Transform snowFallPrefab;

        [SerializeField]
        protected float animationTotalTime = 3f;
        
        [SerializeField]
        protected float shieldsShowDelay = 2f;
        
        [SerializeField]
        protected float shieldPrefabBaseAnimationScale = 4f;
        
        private AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();

        public HeroIcon CasterHero { get; set; }
        
        public List<HeroIcon> AffectedHeroes { get; set; }

        protected override void OnShow()
        {
            base.OnShow();

            enabled = true;

            if (CasterHero != null)
            {
                Point = CasterHero.Position;
            }
            Vector3 temp = Point;
            temp.z += depthOffset;

            BuildContainer(temp, cyclonPrefab, false);
            BuildContainer(temp, dustPuffPrefab, false);
            BuildContainer(temp, snowFallPrefab, false);
            
            if (AffectedHeroes != null)
            {
                // Shield containers are scaled down by the base animation scale. With the default
                // of 4, each shield gets 0.25 in x and y, and z stays at 1.
                var scl = 1 / shieldPrefabBaseAnimationScale;
                var targetScale = new Vector3(scl, scl, 1);
                foreach (var affectedHero in AffectedHeroes)
                {
                    if (affectedHero != null)
                    {
                        temp = affectedHero.Position;
                        // Each shield sits 2 below the hero's z plus depthOffset, so it is placed
                        // at a different depth from the caster effects built above.
                        temp.z = temp.z + depthOffset - 2;

                        var container = BuildContainer(temp, shieldPrefab, true);
                        
                        container.localScale = targetScale;

                        // Only shield containers are handed to the grabber. The whirlwind, dust
                        // and snowfall containers are not.
                        grabber.GrabAnimationsFromObject(container.gameObject, true);
                    }
                }
            }


            grabber.PlayGrabbedAnimations(this);
            
            // After animationTotalTime (3 s by default), every container built here is destroyed
            // and the visual deactivates.
            StartCoroutine(InvokeActionAfterDelay(animationTotalTime, () =>
            {
                DestroyContainers();
                OnDeactivate();
            }));
        }

    }
}
