/*
 * Handles one spear-like shot of a boss strike on several targets. Prepare shifts the start by the
 * cast offsets and pushes the end beyond the target by spearPeakOffset along the flight line. It
 * also keeps a separate offset point for the hit effect and computes a staggered start delay for
 * this shot. Wait counts that delay down each frame, and then FlyStart builds the hit effect and
 * fires its animator trigger for this shot. A helper GameObject hosts the teardown coroutine,
 * which removes the containers, deactivates, and destroys the host after animationLength.
 */
namespace Game.Battle.Visual
{
    using System.Collections;
    using UnityEngine;

    public class AbilityActiveBoss : AbilityActiveP2PVisual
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

        private CoroutineHost coroutiner;
        private Transform shell;
        private Transform castHero;
        private Transform damageEffect;
        private float startDelay;
        private Vector3 damageEndPoint = Vector3.zero;

        public bool IsMainEffect { get; set; }
        public int ShotIndex { get; set; }
        public bool IsPlayerAttack { get; set; }
        public int EnemiesCount { get; set; }

        protected override void Prepare()
        {

            base.Prepare();

            var startPoint = StartPoint;
            startPoint.x += IsPlayerAttack ? castHeroXOffset : castHeroXOffset;
            startPoint.y += IsPlayerAttack ? castHeroYOffset : castHeroYOffset;
            startPoint.z += depthOffset;
            StartPoint = startPoint;

            var spearE = (Vector2)EndPoint;
            // The unit direction from the shifted start to the end is scaled by spearPeakOffset;
            // an end at (4,0) from a start at (0,0) with offset 1 gives (1,0), so the spear end
            // becomes (5,0).
            var offset = (Vector2)((EndPoint - StartPoint).normalized * spearPeakOffset);

            spearE += offset;

            // This local hides the damageEndPoint field: the field gets the target plus the damage
            // offsets, while the local becomes the new extended EndPoint.
            var damageEndPoint = this.EndPoint;
            this.damageEndPoint.x = damageEndPoint.x + damageXOffset;
            this.damageEndPoint.y = damageEndPoint.y + damageYOffset;

            damageEndPoint.x = spearE.x;
            damageEndPoint.y = spearE.y;
            damageEndPoint.z += depthOffset;
            EndPoint = damageEndPoint;

            // The hit point takes the extended end's depth-shifted z, so both share one depth.
            this.damageEndPoint.z = damageEndPoint.z;

            // The coroutines run on this separate child host, and the teardown destroys it last.
            var host = new GameObject("coroutiner");
            coroutiner = host.AddComponent<CoroutineHost>();
            PlaceObjectInSelf(host);

            if(IsMainEffect)
            {
                castHero = BuildContainer(StartPoint, castHeroPrefab, true);
            }
            coroutiner.StartCoroutine(DeactivateWithDelay(animationLength));
            float damageDelay = isEnemy ? damageDelayEnemyAttack : this.damageDelay;

            // Holds how many intervals each ShotIndex waits. Entries 1 to 3 are reduced by the
            // number of missing enemies (4 - EnemiesCount), and entry 0 stays at 0.
            int[] killOrder = { 0, 3, 2, 1 }; //кол-во врагов 4, 3, 2, 1

            for (int i = 1; i < killOrder.Length; i++) // !!!0 враг умирает тут не учитывается
            {
                killOrder[i] -= 4 - EnemiesCount;
            }

            // For example, EnemiesCount 3 turns killOrder into {0,2,1,0}, so ShotIndex 1 waits
            // damageDelay + 2 * 0.15 = damageDelay + 0.3 s. ShotIndex must be between 0 and 3.
            startDelay = damageDelay + (spearFlyInterval * killOrder[ShotIndex]);
        }

        protected override bool Wait()
        {
            // Counts down by frame time and returns true while any delay remains.
            startDelay -= Time.deltaTime;
            var wait = startDelay > 0;
            return wait;
        }

        protected override void FlyStart()
        {
            base.FlyStart();

            damageEffect = BuildContainer(damageEndPoint, damageEffectPrefab, true);
            // Uses the first Animator found under the hit effect; trigger names run shoot1, shoot2
            // and so on, starting from ShotIndex 0.
            var animator = damageEffect.GetComponentsInChildren<Animator>()[0];
            animator.SetTrigger($"shoot{ShotIndex + 1}");
        }

        private IEnumerator StartWithDelay(float delay, System.Action<Animator, int> action, Animator animator, int i)
        {
            while(delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }
            action(animator, i);
        }

        private IEnumerator DeactivateWithDelay(float delay)
        {
            // Counts down by Time.deltaTime one frame at a time instead of using WaitForSeconds.
            while (delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            DestroyContainers();
            OnDeactivate();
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
