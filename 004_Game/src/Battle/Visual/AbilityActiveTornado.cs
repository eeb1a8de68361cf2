/*
 * Drives one tornado shot along the point-to-point flight of its base. Prepare shifts the start
 * and end points, records the damage point, optionally builds the cast hero effect and sets a
 * delay staggered by ShotIndex. Once Wait finds the delay spent it builds the shell, Fly keeps the
 * shell at the flight position, and FlyEnd builds the damage effect. A coroutine on a separate
 * host object destroys the containers after animationLength.
 */
using UnityEngine;
using System.Collections;

namespace Battle.Visual
{
    public class AbilityActiveTornado : AbilityActiveP2PVisual
    {
        [Header("Prefabs")]
        [SerializeField]
        private Transform castHeroPrefab;

        [SerializeField]
        private float shellFlyInterval = 0.15f;

        [SerializeField]
        private float animationLength = 5f;

        [SerializeField]
        private Transform shellPrefab;

        [SerializeField]
        private Transform damageEffectPrefab;

        /// <summary>
        /// Hosts the grabbed animations and the teardown coroutine, and is destroyed after them.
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
        private int castHeroSibling = 0;

        private Vector3 damageEndPoint = Vector3.zero;

        [Header("Offsets")]
        [SerializeField]
        private float castHeroXOffset;

        [SerializeField]
        private float castHeroYOffset;

        [SerializeField]
        private float shellPeakOffset;

        [SerializeField]
        private float damageXOffset;

        [SerializeField]
        private float damageYOffset;

        [Header("Delays")]
        [SerializeField]
        private float shellCreateDelay = 1.5f;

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
            // Pushes the end point past the target along the flight: start (0,0), end (3,4) at
            // equal z and shellPeakOffset 5 give (6,8). A z gap shortens the xy push.
            var peakoffset = (Vector2)((EndPoint - StartPoint).normalized * shellPeakOffset);
            endpoint += peakoffset;

            pos = EndPoint;
            // The damage point is the unpushed end point plus the damage offsets, with the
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

            if (IsMainEffect)
            {
                castHero = BuildContainer(StartPoint, castHeroPrefab);
                grabber.GrabAnimationsFromObject(castHero.gameObject);
            }

            // The index is recorded only while this is still 0, so a later call keeps the first
            // non-zero index.
            if (castHero != null && castHeroSibling == 0)
            {
                castHeroSibling = castHero.GetSiblingIndex();
            }

            grabber.PlayGrabbedAnimations(coroutiner, 1, -1);
            coroutiner.StartCoroutine(DeactivateWithDelay(animationLength));

            // With the defaults this is 1.5 + 0.15 * ShotIndex, so shot 2 waits 1.8 s.
            startDelay = shellCreateDelay + shellFlyInterval * ShotIndex;
        }

        protected override bool Wait()
        {
            startDelay -= Time.deltaTime;
            var delay = startDelay > 0.0f;

            // A shell is built on every call that finds the countdown at or below zero.
            if (!delay)
            {
                shell = BuildContainer(StartPoint, shellPrefab);
                // The shell is aligned with the flight from StartPoint to EndPoint and turned by
                // -90 degrees, given in radians.
                shell.rotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, -Mathf.PI / 2f);
            }
            return delay;
        }

        /// <summary>
        /// Moves the shell built in Wait; before that only the base flight is moved.
        /// </summary>
        protected override void Fly(Vector3 position)
        {
            base.Fly(position);
            if (shell != null)
            {
                shell.position = position;
            }
        }

        protected override void FlyEnd()
        {
            base.FlyEnd();
            // The damage effect is built only when the flight ends, so it appears on arrival at
            // damageEndPoint.
            damageEffect = BuildContainer(damageEndPoint, damageEffectPrefab, true);
        }

        private IEnumerator DeactivateWithDelay(float delay)
        {
            // Frame time is counted down here; the host is destroyed last because this coroutine
            // runs on it.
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
            // FlyEnd is called straight after the jump, so the damage effect still appears.
            FlyEnd();
        }
    }
}
