/*
 * Fires staggered shots from a caster toward a target, and each spawns a damage effect at an
 * offset point as its flight starts. Prepare shifts the path and records the damage point. It
 * builds the caster figure for the main effect and starts a lifetime timer on a child coroutine
 * host. It also works out this shot's start delay from the attacking side, the shot index and the
 * enemy count. Wait holds the flight until that delay runs out, and FlyStart builds the damage
 * effect and fires its numbered animation. The timer later destroys all containers, deactivates
 * and removes the host.
 */
using System.Collections;
using UnityEngine;

namespace Game.Battle.Visual
{
	public class AbilityActiveDragonBoss : AbilityActiveP2PVisual
    {
        [Header("Prefabs")]
        [SerializeField]
        private Transform castHeroPrefab;

        [SerializeField]
        private Transform damageEffectPrefab;

        [Header("Delays")]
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
        private float spearFlyInterval = 0.15f;
        [SerializeField]
        private float animationLength = 5f;

        AbilityActiveVisual.CoroutineHost coroutiner;
        private Transform shell;
        private Transform castHero;
        private Transform damageEffect;
        private Vector3 damageEndPoint = Vector3.zero;

        float startDelay;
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

            var offset = (Vector2)EndPoint;
            var arrowOffset = (Vector2)((EndPoint - StartPoint).normalized * spearPeakOffset);
            offset += arrowOffset;
            var endPoint = EndPoint;
            // The damage point uses the target's own x and y plus the damage offsets, not the
            // pushed-past end, and takes the end's shifted depth.
            damageEndPoint.x = endPoint.x + damageXOffset;
            damageEndPoint.y = endPoint.y + damageYOffset;
            endPoint.x = offset.x;
            endPoint.y = offset.y;
            endPoint.z += depthOffset;
            EndPoint = endPoint;
            damageEndPoint.z = endPoint.z;

            var coroutinerGO = new GameObject("coroutiner");
            coroutiner = coroutinerGO.AddComponent<AbilityActiveVisual.CoroutineHost>();
            PlaceObjectInSelf(coroutinerGO, true);

            if (IsMainEffect)
            {
                castHero = BuildContainer(StartPoint, castHeroPrefab);
            }

            coroutiner.StartCoroutine(DeactivateWithDelay(animationLength));
            var spearDelay = isEnemy ? damageDelayEnemyAttack : damageDelay;
            var shotNumbers = new int[] { 0, 3, 2, 1 };//конечный номер выстрела, который определяет задержку полета DescargeDemon
            // Entries 1 to 3 drop by 4 minus EnemiesCount: 4 enemies keep {0,3,2,1}, and 2 enemies
            // give {0,1,0,-1}.
            for (int i = 1; i < shotNumbers.Length; i++)
            {
                shotNumbers[i] -= (4 - EnemiesCount); //в зависимости от кол-ва противников формируем цепочку номеров выстрелов
            }

            // Example: damageDelay 1, interval 0.15, 4 enemies and ShotIndex 1 wait 1 + 0.15 × 3 =
            // 1.45 s. A negative entry starts the shot before the base delay. ShotIndex must be
            // from 0 to 3.
            startDelay = spearDelay + spearFlyInterval * shotNumbers[ShotIndex];
        }

        protected override bool Wait()
        {
            // Counts down by frame time, and the flight may begin once it reaches zero or below.
            startDelay -= Time.deltaTime;
            var wait = startDelay > 0;
            return wait;
        }

        protected override void FlyStart()
        {
            base.FlyStart();
            // Built at damageEndPoint when the flight starts, not when it lands.
            damageEffect = BuildContainer(damageEndPoint, damageEffectPrefab);

            var effectAnimation = damageEffect.GetComponentsInChildren<Animator>()[0];
            // Triggers are one-based, so ShotIndex 0 fires shoot1. Only the first Animator under
            // the effect gets it.
            effectAnimation.SetTrigger("shoot" + (ShotIndex + 1));
        }

        private IEnumerator StartWithDelay(float delay, System.Action<Animator, int> action, Animator animator, int i)
        {
            while (delay > 0f)
            {
                delay -= Time.deltaTime;
                yield return null;
            }
            action.Invoke(animator, i);
        }

        private IEnumerator DeactivateWithDelay(float delay)
        {
            while (delay > 0f)
            {
                delay -= Time.deltaTime;
                yield return null;
            }
            DestroyContainers();
            OnDeactivate();
            Object.Destroy(coroutiner.gameObject);
        }

        protected override void OnEffectCancel()
        {
            base.OnEffectCancel();
            Fly(EndPoint);
            FlyEnd();
        }
    }
}
