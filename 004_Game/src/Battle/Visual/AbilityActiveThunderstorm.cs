/*
 * Drives one thunderstorm shot along the point-to-point flight of its base. Prepare shifts the
 * start and end points, records the damage point, optionally builds the cast hero effect and sets
 * a start delay staggered by ShotIndex. Wait counts that delay down, and FlyStart builds the
 * damage effect. A coroutine on a separate host object tears everything down after
 * animationLength.
 */
using UnityEngine;
using System.Collections;

namespace Battle.Visual
{
    public class AbilityActiveThunderstorm : AbilityActiveP2PVisual
    {
        [Header("Prefabs")]
        [SerializeField]
        private Transform castHeroPrefab;

        [SerializeField]
        private float spearFlyInterval = 0.15f;

        [SerializeField]
        private float animationLength = 5f;

        [SerializeField]
        private Transform damageEffectPrefab;

        /// <summary>
        /// Hosts the grabbed animations and the teardown coroutine; it is created in Prepare and
        /// destroyed as the last teardown step.
        /// </summary>
        private MonoBehaviour coroutiner;

        private class CoroutineHost : MonoBehaviour
        {
        }

        private Transform shell;
        private Transform castHero;
        private Transform damageEffect;

        private AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();
        private float startDelay;
        /// <summary>
        /// The index is recorded only while this is still 0, so the first non-zero sibling index is
        /// kept.
        /// </summary>
        private int castHeroSibling = 0;

        private Vector3 damageEndPoint = Vector3.zero;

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

        [Header("Delays")]
        [SerializeField]
        private float damageDelay;

        [SerializeField]
        private float damageDelayEnemyAttack;

        public bool IsMainEffect { get; set; }
        public int ShotIndex { get; set; }
        public bool IsPlayerAttack { get; set; }

        protected override void Prepare()
        {
            base.Prepare();

            var pos = StartPoint;
            pos.x += castHeroXOffset;
            pos.y += castHeroYOffset;
            pos.z += depthOffset;
            StartPoint = pos;

            var endpoint = (Vector2)EndPoint;
            // Pushes the end point further along the flight: start (0,0), end (3,4) at equal z and
            // spearPeakOffset 5 give (6,8). A z gap is part of the normalization, so it shortens
            // the xy push.
            var peakoffset = (Vector2)((EndPoint - StartPoint).normalized * spearPeakOffset);
            endpoint += peakoffset;

            pos = EndPoint;
            // The damage point uses the end point before the push and only later takes the
            // depth-adjusted z.
            damageEndPoint.x = pos.x + damageXOffset;
            damageEndPoint.y = pos.y + damageYOffset;
            pos.x = endpoint.x;
            pos.y = endpoint.y;
            pos.z += depthOffset;
            EndPoint = pos;
            damageEndPoint.z = pos.z;

            var coroutineGO = new GameObject("coroutiner");
            coroutiner = coroutineGO.AddComponent<CoroutineHost>();
            PlaceObjectInSelf(coroutineGO, true);

            // Only the main effect builds the cast hero; other shots skip it.
            if (IsMainEffect)
            {
                castHero = BuildContainer(StartPoint, castHeroPrefab);
                grabber.GrabAnimationsFromObject(castHero.gameObject);
            }

            if (castHero != null && castHeroSibling == 0)
            {
                castHeroSibling = castHero.GetSiblingIndex();
            }

            grabber.PlayGrabbedAnimations(coroutiner, 1, -1);
            coroutiner.StartCoroutine(DeactivateWithDelay(animationLength));

            var shootDelay = !isEnemy ? damageDelay : damageDelayEnemyAttack;
            // For example, a shootDelay of 0.5 with ShotIndex 3 and the default interval of 0.15
            // gives 0.95 s.
            startDelay = shootDelay + spearFlyInterval * ShotIndex;
        }

        protected override bool Wait()
        {
            // The delay is counted down by frame time on each call, and the method returns true
            // while time remains.
            startDelay -= Time.deltaTime;
            var delay = startDelay > 0.0f;
            return delay;
        }

        protected override void FlyStart()
        {
            base.FlyStart();
            // The damage effect is built when the flight starts, using the prefab's own rotation.
            damageEffect = BuildContainerBase(damageEndPoint, damageEffectPrefab, damageEffectPrefab.rotation);
        }

        private IEnumerator DeactivateWithDelay(float delay)
        {
            // Frame time is counted down here instead of using WaitForSeconds. The host is
            // destroyed last because this coroutine runs on it.
            while (delay > 0.0f)
            {
                delay -= Time.deltaTime;
                yield return null;
            }
            DestroyContainers();
            OnDeactivate();
            Destroy(coroutiner.gameObject);
        }

        // when player loses immediatly
        protected override void OnEffectCancel()
        {
            base.OnEffectCancel();

            // fast fly
            Fly(EndPoint);
            // FlyEnd runs right after the jump to EndPoint, with no frames of flight in between.
            FlyEnd();
        }
    }
}
