/*
 * Handles one shot of a boss strike from a start point to a target. Prepare shifts the start by
 * the cast offsets and extends the end by spearPeakOffset along the flight line. It keeps an
 * offset hit point, builds the cast container for the main effect, starts the teardown after
 * animationLength, and sets a stagger of the base delay plus spearFlyInterval per ShotIndex. Wait
 * counts that stagger down, and FlyStart then spawns the hit effect only for shots that are not
 * the main effect, optionally firing DamageTrigger. Cancelling jumps to the end.
 */
namespace Game.Battle.Visual
{
    using System.Collections;
    using UnityEngine;

    public class AbilityActiveBossCaptain : AbilityActiveP2PVisual
    {
        [Header("Prefabs")]
        [SerializeField]
        private Transform castHeroPrefab;
        [SerializeField]
        private Transform damageEffectPrefab;

        [Header("Delays")]
        [SerializeField]
        private float spearFlyInterval = 0.15f;
        [SerializeField]
        private float damageDelay;
        [SerializeField]
        private float damageDelayEnemyAttack;

        [Header("Offsets")]
        [SerializeField]
        private float castHeroXOffset;
        [SerializeField]
        private float castHeroYOffset;
        [SerializeField]
        private float spearPeakOffset;
        [SerializeField]
        private float damageXOffset;
        [SerializeField]
        private float damageYOffset;
        [SerializeField]
        private float animationLength = 5;
        [Header("Misc")]
        [SerializeField]
        private string DamageTrigger = string.Empty;
        private float startDelay;
        private Vector3 damageEndPoint = Vector3.zero;

        public bool IsMainEffect { get; set; }
        public int ShotIndex { get; set; }
        public bool IsPlayerAttack { get; set; }

        protected override void Prepare()
        {

            base.Prepare();

            var startPoint = StartPoint;
            startPoint.x += IsPlayerAttack ? castHeroXOffset : castHeroXOffset;
            startPoint.y += IsPlayerAttack ? castHeroYOffset : castHeroYOffset;
            startPoint.z += depthOffset;
            StartPoint = startPoint;

            var spearE = (Vector2)EndPoint;
            var offset = (Vector2)((EndPoint - StartPoint).normalized * spearPeakOffset);

            spearE += offset;

            // This local hides the damageEndPoint field: the field gets the target plus the damage
            // offsets, while the local becomes the extended EndPoint.
            var damageEndPoint = this.EndPoint;
            this.damageEndPoint.x = damageEndPoint.x + damageXOffset;
            this.damageEndPoint.y = damageEndPoint.y + damageYOffset;

            damageEndPoint.x = spearE.x;
            damageEndPoint.y = spearE.y;
            damageEndPoint.z += depthOffset;
            EndPoint = damageEndPoint;

            // The hit point reuses the extended end's depth-shifted z.
            this.damageEndPoint.z = damageEndPoint.z;

            if(IsMainEffect)
            {
                BuildContainer(StartPoint, castHeroPrefab);
            }
            StartCoroutine(DeactivateWithDelay(animationLength));
            // Enemy-side attacks use their own base delay. For example, damageDelay 1 with
            // ShotIndex 2 and the default interval of 0.15 gives a startDelay of 1.3 s.
            float damageDelay = isEnemy ? damageDelayEnemyAttack : this.damageDelay;
            startDelay = damageDelay + (spearFlyInterval * ShotIndex);
        }

        protected override bool Wait()
        {
            // Returns true while delay remains, and subtracts frame time on each call.
            startDelay -= Time.deltaTime;
            var wait = startDelay > 0;
            return wait;
        }

        protected override void FlyStart()
        {
            base.FlyStart();

            // The main effect supplies only the cast visual, and the hit effects come from the
            // other shots.
            if (!IsMainEffect)
            {
                // The instance is created here with the prefab's own rotation and registered
                // through BuildContainerBaseWithoutInit, so the trigger can be set on it directly.
                var instance = Instantiate(damageEffectPrefab, damageEndPoint, damageEffectPrefab.rotation);

                BuildContainerBaseWithoutInit(damageEndPoint, instance);
                if (DamageTrigger.Length > 0)
                {
                    var animator = instance.GetComponent<Animator>();

                    if (animator != null)
                    {
                        animator.SetTrigger(DamageTrigger);
                    }
                }
            }

        }
        private IEnumerator DeactivateWithDelay(float delay)
        {
            // Counts down by Time.deltaTime one frame at a time.
            while (delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            DestroyContainers();
            OnDeactivate();
        }

        protected override void OnEffectCancel()
        {
            base.OnEffectCancel();
            Fly(EndPoint);
            FlyEnd();
        }
    }
}
