/*
 * Shows a stun. Containers for the caster icon and a morgenstern are built at the caster, a bang
 * at a mirrored point, and stars over each affected hero. All their animations are gathered in one
 * shared grabber and played together. When InvokeActionAfterDelay fires after animationTime, the
 * containers are destroyed and the visual deactivates.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveStunVisual : AbilityActiveIdleVisual
    {
        [SerializeField]
        private Transform iconPrefab;

        // Hit stars
        [SerializeField]
        private Transform starsPrefab;

        // Мини–эффект удара
        [SerializeField]
        private Transform bangPrefab;

        // Эффект морганштерна у врага
        [SerializeField]
        private Transform morgensternPrefab;

        [SerializeField]
        private float animationTime = 4.0f;

        private AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();

        public HeroIcon CasterHero { get; set; }
        public List<HeroIcon> AffectedHeroes { get; set; }

        protected override void OnShow()
        {
            base.OnShow();

            if (CasterHero != null)
            {
                Point = AbilityVisual.PositionOfHeroIcon(CasterHero);
            }

            // Point is written back with the depth offset, so containerPosition below takes the
            // same z.
            var point = Point;
            point.z += depthOffset;
            Point = point;
            // This mirrors the caster through the horizontal axis with x at 0: a caster at (2, 3,
            // z) gives (0, -3, z).
            var containerPosition = new Vector3(0, -Point.y, Point.z);

            grabber.GrabAnimationsFromObject(BuildContainer(point, iconPrefab, true).gameObject);
            var morgenshternContainer = BuildContainer(point, morgensternPrefab, true);
            var morgenshternRotation = 90.0f;

            // On the player's side the morgenstern is flipped in y and its angle turns from 90 to
            // -90 degrees. The angle is converted to radians for RotationWithDirection.
            if (!isEnemy)
            {
                morgenshternContainer.localScale = new Vector3(1, -1, 1);
                morgenshternRotation = -morgenshternRotation;
            }

            morgenshternContainer.localRotation = Quaternion2DHelper.RotationWithDirection(containerPosition - Point, morgenshternRotation * Mathf.Deg2Rad);
            grabber.GrabAnimationsFromObject(morgenshternContainer.gameObject);
            grabber.GrabAnimationsFromObject(BuildContainer(containerPosition, bangPrefab, true).gameObject);

            // A null list and null entries are skipped, so a stun without targets shows only the
            // caster-side effects.
            if (AffectedHeroes != null)
            {
                foreach (var iconAffected in AffectedHeroes)
                {
                    if (iconAffected != null)
                    {
                        point = iconAffected.Position;
                        point.z += depthOffset;
                        grabber.GrabAnimationsFromObject(BuildContainer(point, starsPrefab, true).gameObject);
                    }
                }
            }

            grabber.PlayGrabbedAnimations(this, 1, -0.5f);
            StartCoroutine(InvokeActionAfterDelay(animationTime, () => {
                DestroyContainers();
                OnDeactivate();
            }));
        }
    }
}
