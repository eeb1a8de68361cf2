/*
 * Animates one dagger of a staggered fan toward a point near the target. Prepare shifts depths and
 * extends the end by spearPeakOffset, adding damageOffsetX for enemy attacks. It then creates a
 * coroutine host, builds and grabs the cast animations for the main effect, plays the grabbed
 * animations, starts the teardown, and sets a per-shot start delay. Wait counts that delay down
 * and, once it runs out, builds the moving piece, sets damage_inv on enemy attacks, and can aim
 * the piece. Fly then moves the piece on each step.
 */
namespace Game.Battle.Visual
{
    using System.Collections;
    using UnityEngine;

    public class AbilityActiveDaggersFanReskin3 : AbilityActiveP2PVisual
    {
        private Transform shieldPrefab;
        [SerializeField]
        private Transform castHeroPrefab;
        [SerializeField]
        private Transform damageEffectPrefab;
        [SerializeField]
        private float spearCreateDelay    = 1.5f;
        [SerializeField]
        private float spearFlyInterval    = 0.15f;
        /// <summary>
        /// The default of -1 pulls the end back toward the start by one unit along the flight line.
        /// </summary>
        [SerializeField]
        private float spearPeakOffset     = -1;
        [SerializeField]
        private float damageOffsetX;
        [SerializeField]
        private float animationLength     = 5;
        [SerializeField]
        private bool rotateShellToEndPoint;

        private AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();
        private CoroutineHost            coroutiner;
        private Transform                shield;
        private Transform                castHero;
        private Transform                damageEffect;
        private float                    startDelay;

        public bool IsMainEffect { get; set; }
        public int ShotIndex { get; set; }

        protected override void Prepare()
        {
            base.Prepare();
            var startPoint = StartPoint;
            startPoint.z += depthOffset;
            StartPoint = startPoint;

            var spearE = (Vector2)EndPoint;
            // For example, with a start of (0,0) and an end of (3,4), the direction (0.6,0.8)
            // times -1 gives (-0.6,-0.8), so the end becomes (2.4,3.2).
            var offset = (Vector2)((EndPoint - StartPoint).normalized * spearPeakOffset);
            spearE += offset;

            var endPoint = this.EndPoint;
            endPoint.x = spearE.x;
            // Only enemy attacks add the x offset.
            endPoint.x += isEnemy ? damageOffsetX : 0;
            endPoint.y = spearE.y;
            endPoint.z += depthOffset;
            EndPoint = endPoint;

            var host = new GameObject("coroutiner");
            coroutiner = host.AddComponent<CoroutineHost>();
            PlaceObjectInSelf(host);

            if(IsMainEffect)
            {
                castHero = BuildContainer(StartPoint, castHeroPrefab);
                grabber.GrabAnimationsFromObject(castHero.gameObject, true);
            }

            // Called for every shot, not only for the main effect, and it runs on the coroutine
            // host.
            grabber.PlayGrabbedAnimations(coroutiner, 1f, -1f);
            coroutiner.StartCoroutine(DeactivateWithDelay(animationLength));
            // With the defaults and ShotIndex 2, the wait is 1.5 + 0.15 * 2 = 1.8 s before the
            // dagger appears.
            startDelay = spearCreateDelay + (spearFlyInterval * ShotIndex);
        }

        protected override bool Wait()
        {
            startDelay -= Time.deltaTime;
            var wait = startDelay > 0;

            // Builds the piece once the countdown reaches zero or below.
            if (!wait)
            {
                
                shieldPrefab = damageEffectPrefab.GetChild(0).Find("Dirk");
                shieldPrefab = damageEffectPrefab;

                shield = BuildContainer(StartPoint, shieldPrefab);
                
                var animator = shield.GetComponentInChildren<Animator>();
                if (animator != null && isEnemy)
                {
                    animator.SetTrigger("damage_inv");
                }

                if(rotateShellToEndPoint)
                {
                    shield.rotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, -Mathf.PI / 2);
                }
            }
            return wait;
        }

        protected override void FlyStart()
        {
            base.FlyStart();
        }

        protected override void Fly(Vector3 position)
        {
            base.Fly(position);
            // Removes depthOffset from z because the path ends already include it, which keeps the
            // piece at the target's original depth; Wait must have built the shield before this
            // runs.
            shield.position = position - (Vector3.forward * depthOffset);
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
            // The host is destroyed last, and because this coroutine runs on that host, destroying
            // it also ends the coroutine.
            Destroy(coroutiner.gameObject);
        }

        protected override void OnEffectCancel()
        {
            base.OnEffectCancel();
            Fly(EndPoint);
            FlyEnd();
        }
    }
}
