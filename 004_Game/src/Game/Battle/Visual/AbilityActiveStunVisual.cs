/*
 * Shows a stun. OnShow anchors at the caster's icon and depth-shifts that point. It builds an icon
 * there, a weapon effect aimed at a point mirrored below the anchor, a bang at that mirrored
 * point, and stars over every affected hero, all feeding one grabber. The grabbed animations start
 * together with a -0.5 delay offset. After animationTime the containers are destroyed and
 * OnDeactivate is called.
 */
using System.Collections.Generic;
using Game.Battle.Visual;
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityActiveStunVisual : AbilityActiveIdleVisual
    {
        [SerializeField]
        private Transform iconPrefab;
        [SerializeField]
        private Transform starsPrefab;
        [SerializeField]
        private Transform bangPrefab;
        [SerializeField]
        private Transform morgensternPrefab;

        [SerializeField]
        private float animationTime = 4f;

        private AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();

        public HeroIcon CasterHero { get; set; }
        public List<HeroIcon> AffectedHeroes { get; set; }

        protected override void OnShow()
        {
            base.OnShow();

            if (CasterHero != null)
            {
                Point = PositionOfHeroIcon(CasterHero);
            }

            Vector3 pos = Point;
            pos.z += depthOffset;
            Point = pos;
            // Mirrors the anchor's y about zero at x 0 and keeps the same z. For example, an
            // anchor at (2, 3, z) gives (0, -3, z), where the bang is built.
            Vector3 screenBottomPoint = new Vector3(0, -Point.y, Point.z);

            grabber.GrabAnimationsFromObject(
                BuildContainer(pos, iconPrefab, true).gameObject,
                destroyAfterGrab: true
            );

            var effect = BuildContainer(pos, morgensternPrefab, true);
            // Enemies keep +90° and normal scale. Otherwise the effect is flipped in y and the
            // angle becomes -90°. The angle goes to the rotation helper in radians, together with
            // the direction from the anchor to the mirrored point.
            float angle = 90;
            if (!isEnemy)
            {
                effect.localScale = new Vector3(1, -1, 1);
                angle = -angle;
            }
            effect.localRotation = Quaternion2DHelper.RotationWithDirection(
                screenBottomPoint - Point,
                angle * Mathf.Deg2Rad
            );

            grabber.GrabAnimationsFromObject(
                effect.gameObject,
                destroyAfterGrab: true
            );

            grabber.GrabAnimationsFromObject(
                BuildContainer(screenBottomPoint, bangPrefab, true).gameObject,
                destroyAfterGrab: true
            );

            // A null list and null heroes are skipped.
            if (AffectedHeroes != null)
            {
                foreach (var affectedHero in AffectedHeroes)
                {
                    if (affectedHero != null)
                    {
                        pos = affectedHero.Position;
                        pos.z += depthOffset;
                        grabber.GrabAnimationsFromObject(
                            BuildContainer(pos, starsPrefab, true).gameObject,
                            destroyAfterGrab: true
                        );
                    }
                }
            }

            // The single delayOffset of -0.5 applies to all animations grabbed so far.
            grabber.PlayGrabbedAnimations(this, delayOffset: -.5f);

            StartCoroutine(InvokeActionAfterDelay(animationTime, () =>
            {
                DestroyContainers();
                OnDeactivate();
            }));
        }
    }
}
