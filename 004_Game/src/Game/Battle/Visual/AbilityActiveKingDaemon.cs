/*
 * Shows a caster icon and a bang effect at the caster's icon position, plays their animations, and
 * removes both after animationTime. The bang is aimed toward (0, -Point.y): the point with x set
 * to zero and y mirrored.
 */
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityActiveKingDaemon : AbilityActiveIdleVisual
    {
        [SerializeField]
        private Transform iconPrefab;

        [SerializeField]
        private Transform bangPrefab;

        [SerializeField]
        private float animationTime = 4f;

        public HeroIcon CasterHero { get; set; }
        private AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();

        protected override void OnShow()
        {
            base.OnShow();


            if (CasterHero != null)
            {
                Point = AbilityVisual.PositionOfHeroIcon(CasterHero);
            }

            Vector3 temp = Point; 

            temp.z += depthOffset;
            Point = temp;

            // For Point (2, 3) the target is (0, -3), so the direction passed to the rotation
            // helper is (-2, -6).
            Vector3 targetPoint = new Vector3(0, -Point.y, Point.z);
            
            grabber.GrabAnimationsFromObject(BuildContainer(temp, iconPrefab, false).gameObject, true);

            var bangTr = BuildContainer(temp, bangPrefab, false);
            var rotation = -90f;
            // Enemies keep a -90° offset. Otherwise the bang is flipped in y and the offset
            // becomes +90°, converted to radians for the helper.
            if (!isEnemy)
            {
                bangTr.localScale = new Vector3(1, -1, 1);
                rotation = -rotation;
            }
            bangTr.localRotation = Quaternion2DHelper.RotationWithDirection(targetPoint - Point, rotation * Mathf.Deg2Rad);
            // The x scale is then negated on both sides, so a non-enemy bang ends at scale (-1,
            // -1, 1).
            Vector3 newScale = new Vector3(-bangTr.localScale.x, bangTr.localScale.y, bangTr.localScale.z);
            bangTr.localScale = newScale;
            
            grabber.GrabAnimationsFromObject(bangTr.gameObject, false);

            grabber.PlayGrabbedAnimations(this, 1, -1);

            StartCoroutine(InvokeActionAfterDelay(animationTime, () =>
            {
                DestroyContainers();
                OnDeactivate();
            }));
        }

    }
}
