/*
 * Plays a three-part effect from the caster's icon: an icon burst at once, a projectile after
 * DelayBeforeFly, and an optional damage effect after the base DelayBeforePlayDamageAnimation. The
 * projectile and the damage are aimed at a point mirrored across the field. Each piece is a
 * container made by BuildContainer. A final timer after animationTime destroys them all and
 * deactivates the visual. Squad must be set before OnShow, because the projectile uses it to
 * compute the hero index that decides its side scaling.
 */
using System;
using UnityEngine;

namespace Game.Battle.Visual
{
	public class AbilityActiveDarkDaemon : AbilityActiveIdleVisual
    {
        [SerializeField]
        private Transform iconPrefab;
        [SerializeField]
        private Transform flyPrefab;
        [SerializeField]
        private Transform damagePrefab;

        [Header("Offsets")]
        [SerializeField]
        private float iconXOffset;
        [SerializeField]
        private float iconYOffset;
        [SerializeField]
        private float damageXOffset;
        [SerializeField]
        private float damageYOffset;

        [SerializeField]
        private bool damageNonUi;
        [SerializeField]
        private bool iconRotationPreserve;
        [SerializeField]
        private bool damageRotationPreserve;
        [SerializeField]
        private bool damageScalePreserve;

        [SerializeField]
        private float animationTime = 3f;

        /// <summary>
        /// Aim point of the projectile and base of the damage effect: x is zero and y is the
        /// negated y of the caster point.
        /// </summary>
        private Vector3 targetPoint;

        [NonSerialized]
        public HeroesSquadUI Squad;

        [SerializeField]
        private float DelayBeforeFly = 0.1f;

        [SerializeField]
        private float shellSideCorrection = 1.0f;

        public HeroIcon CasterHero { get; set; }

        protected override void OnShow()
        {
            base.OnShow();

            // When a caster icon is set, its position replaces Point before the depth offset is
            // added.
            if (CasterHero != null)
                Point = AbilityVisual.PositionOfHeroIcon(CasterHero);

            var point = Point;
            point.z += depthOffset;
            Point = point;

            // Example: a caster at (120, -300, 5) gives a target of (0, 300, 5), mirrored in y on
            // the vertical centre line.
            targetPoint = new Vector3(0, -Point.y, Point.z);

            var effectPoint = point;
            effectPoint.x += iconXOffset;
            effectPoint.y += iconYOffset;
            var icon = BuildContainer(effectPoint, iconPrefab, false);
            if (iconRotationPreserve)
            {
                icon.rotation = iconPrefab.rotation;
            }

            if (flyPrefab != null)
            {
                StartCoroutine(InvokeActionAfterDelay(DelayBeforeFly, () =>
                {
                    var fly = BuildContainer(point, flyPrefab);
                    var angleOffset = -90f;
                    // Friendly casts flip the projectile vertically and aim with +90 degrees
                    // instead of -90 along targetPoint minus Point.
                    if (!isEnemy)
                    {
                        fly.localScale = new Vector3(1, -1, 1);
                        angleOffset = -angleOffset;
                    }
                    fly.localRotation = Quaternion2DHelper.RotationWithDirection((targetPoint - Point), angleOffset * Mathf.Deg2Rad);
                    var lineNumber = HeroesSquadUI.CaclulateHeroIndex(Point, Squad);
                    // Only an index more than 1 away from 1.5, such as 0 or 3 but not 1 or 2, gets
                    // the shellSideCorrection scale on x and y.
                    if (Mathf.Abs(lineNumber - 1.5f) > 1)
                    {
                        Vector3 scale = new Vector3(shellSideCorrection, shellSideCorrection, 1);
                        fly.localScale = Vector3.Scale(fly.localScale, scale);
                    }
                }));
            }

            if (damagePrefab != null)
            {
                StartCoroutine(InvokeActionAfterDelay(DelayBeforePlayDamageAnimation, () =>
                {
                    var damagePoint = targetPoint;
                    damagePoint.x += damageXOffset;
                    damagePoint.y += damageYOffset;
                    damagePoint.z += depthOffset;
                    var damage = BuildContainer(damagePoint, damagePrefab, damageNonUi);
                    if (damageRotationPreserve)
                    {
                        damage.rotation = damagePrefab.rotation;
                    }
                    if (damageScalePreserve)
                    {
                        damage.localScale = damagePrefab.localScale;
                    }
                }));
            }

            // Runs animationTime seconds after OnShow, apart from the two delayed spawns, then
            // destroys every container and deactivates.
            StartCoroutine(InvokeActionAfterDelay(animationTime, () =>
            {
                DestroyContainers();
                OnDeactivate();
            }));
        }
    }
}
