/*
 * Runs a projectile visual. Prepare shifts both ends by depthOffset and builds the cast container
 * for the main effect. FlyStart builds the shell, aims it at the target, and stretches it for its
 * angle. FlyEnd places the hit effect and starts a teardown that runs after animationLength.
 * Cancelling snaps to the end and runs FlyEnd.
 */
namespace Game.Battle.Visual
{
    using System.Collections;
    using UnityEngine;

    public class AbilityActiveBurn : AbilityActiveP2PVisual
    {
        [SerializeField]
        private Transform shellPrefab;
        [SerializeField]
        private Transform castHeroPrefab;
        [SerializeField]
        private Transform damageSwordPrefab;

        private Transform shell;
        private Transform castHero;
        private Transform damageSword;
        [SerializeField]
        private float animationLength = 5;

        public bool IsMainEffect { get; set; }
        public bool IsSelfEnemy { get; set; }

        protected override void Prepare()
        {
            base.Prepare();

            var startPoint = StartPoint;
            startPoint.z += depthOffset;
            StartPoint = startPoint;

            var endPoint = EndPoint;
            endPoint.z += depthOffset;
            EndPoint = endPoint;

            if (IsMainEffect)
            {
                castHero = BuildContainer(StartPoint, castHeroPrefab);
            }
        }

        protected override void FlyStart()
        {
            base.FlyStart();
            shell = BuildContainer(StartPoint, shellPrefab);
            // Points the shell from start to end, with -π/2 as the extra angle passed to the
            // helper.
            shell.rotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, -Mathf.PI / 2);

            // Divides the scale by |cos| of the z angle: 60° doubles it (1/0.5), 0° leaves it as
            // it is, and angles near 90° make it very large.
            shell.localScale *= 1 / Mathf.Abs(Mathf.Cos((Mathf.Deg2Rad * shell.eulerAngles.z)));
        }

        protected override void FlyEnd()
        {
            base.FlyEnd();

            CreateDamage();
            // The teardown starts only after impact, so the visual lasts the flight time plus
            // animationLength.
            StartCoroutine(DeactivateWithDelay(animationLength));
        }

        private IEnumerator DeactivateWithDelay(float delay)
        {
            while (delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            DestroyContainers();
            OnDeactivate();
        }

        private void CreateDamage()
        {
            damageSword = BuildContainer(EndPoint, damageSwordPrefab);
            // Places the hit effect one unit lower on z than the end point.
            damageSword.position += new Vector3(0, 0, -1);
        }

        protected override void OnEffectCancel()
        {
            base.OnEffectCancel();
            Fly(EndPoint);
            FlyEnd();
        }
    }
}
