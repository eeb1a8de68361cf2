/*
 * Plays the ripper ability as a set of containers built around the caster: icon, smoke and caster
 * particles at the caster, a scythe aimed at a mirrored point, a bang at that point, and stars
 * over each affected hero. All their animations are collected into one grabber and played
 * together. After animationTime seconds all containers are destroyed and the visual deactivates.
 */
using Core;

using Match3.Mechanics.Runes;
using Match3.Mechanics.Common;

using System.Collections.Generic;

using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveRipperVisual : AbilityActiveIdleVisual
    {
        [SerializeField]
        private Transform iconPrefab;

        [SerializeField]
        private Transform enemyStarsPrefab;

        [SerializeField]
        private Transform smokePrefab;

        [SerializeField]
        private Transform casterParticlesPrefab;

        [SerializeField]
        private Transform bangPrefab;

        [SerializeField]
        private Transform scythePrefab;

        [SerializeField]
        private float animationTime = 4;

        private AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();

        public HeroIcon CasterHero { get; set; }

        public List<HeroIcon> AffectedHeroes { get; set; }


        protected override void OnShow()
        {
            base.OnShow();

            if (CasterHero != null)
                Point = AbilityVisual.PositionOfHeroIcon(CasterHero);

            Vector3 point = Point;
            point.z += depthOffset;

            Point = point;

            // Sets x to 0 and negates y; for example, Point (2, 3, z) gives (0, -3, z), with z
            // already including depthOffset.
            var point2 = new Vector3(0, -Point.y, Point.z);

            grabber.GrabAnimationsFromObject(BuildContainer(point, iconPrefab).gameObject, true);
            grabber.GrabAnimationsFromObject(BuildContainer(point, smokePrefab).gameObject, true);
            grabber.GrabAnimationsFromObject(BuildContainer(point, casterParticlesPrefab).gameObject, true);

            var scythe = BuildContainer(point, scythePrefab);
            float angle = -90;
            // For enemies the scythe is flipped vertically, and the rotation offset changes from
            // -90 to +90 degrees.
            if (isEnemy)
            {
                scythe.localScale = new Vector3(1, -1, 1);
                angle *= -1;
            }
            scythe.localRotation = Quaternion2DHelper.RotationWithDirection(point2 - Point, angle * Mathf.Deg2Rad);
            grabber.GrabAnimationsFromObject(scythe.gameObject, true);

            grabber.GrabAnimationsFromObject(BuildContainer(point2, bangPrefab).gameObject, true);

            // A null list builds no stars, and null entries in the list are skipped.
            if (AffectedHeroes != null)
                foreach (var h in AffectedHeroes)
                    if (h != null)
                    {
                        point = h.Position;
                        point.z += depthOffset;
                        grabber.GrabAnimationsFromObject(BuildContainer(point, enemyStarsPrefab).gameObject, true);
                    }

            grabber.PlayGrabbedAnimations(this, 1, -0.5f);

            // Cleanup waits a fixed animationTime, 4 seconds by default, and then destroys every
            // container built above.
            StartCoroutine(InvokeActionAfterDelay(animationTime, () =>
            {
                DestroyContainers();
                OnDeactivate();
            }));
        }
    }
}
