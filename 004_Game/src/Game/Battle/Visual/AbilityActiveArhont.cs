/*
 * Plays a point-to-point ability. Prepare shifts the start and end points by the configured
 * offsets, creates a helper object that runs the caster animation and a lifetime timer, and works
 * out a start delay for each shot. Wait counts that delay down, and FlyStart spawns the damage
 * effect at its own offset point as the flight begins. DeactivateWithDelay tears everything down
 * after animationLength seconds, whatever state the flight is in.
 */
using System.Collections;
using UnityEngine;
using Game.Common;

namespace Game.Battle.Visual
{
    public class AbilityActiveArhont : AbilityActiveP2PVisual
    {
        #region Prefabs for ability

        [Header("Prefabs")]
        [SerializeField]
        Transform castHeroPrefab;

        [SerializeField]
        Transform damageEffectPrefab;
        #endregion

        #region Delays for animation and ability

        [Header("Delays")]
        [SerializeField]
        private float damageDelay;

        [SerializeField]
        private float damageDelayEnemyAttack;

        [SerializeField]
        private float spearFlyInterval = 0.15f;

        [SerializeField]
        private float animationLength = 5f;
        #endregion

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

        /// <summary>
        /// Separate host for this effect's coroutines; DeactivateWithDelay destroys it as its last
        /// step, so each Prepare creates a fresh one.
        /// </summary>
        AbilityActiveVisual.CoroutineHost coroutiner;

        private Transform shell;
        private Transform castHero;

        private Transform damageEffect;

        private AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();
        /// <summary>
        /// Where the damage effect appears: the original EndPoint plus the damage offsets, taken in
        /// Prepare before EndPoint is overwritten.
        /// </summary>
        private Vector3 damageEndPoint = Vector3.zero;

        private float startDelay;

        private int castHeroSibling;

        public bool IsMainEffect { get; set; }

        public int ShotIndex { get; set; }

        public bool IsPlayerAttack { get; set; }

        protected override void Prepare()
        {
            base.Prepare();

            Vector3 start = StartPoint;
            start.x += IsPlayerAttack ? castHeroXOffset : castHeroXOffset;
            start.y += IsPlayerAttack ? castHeroYOffset : castHeroYOffset;
            start.z += depthOffset;
            StartPoint = start;

            // The flight end is pushed past the target along the start-to-target direction by
            // spearPeakOffset; e.g. start (0,0), target (4,0) and offset 1 give (5,0) when both z
            // values match.
            Vector2 end = (Vector2)EndPoint;
            Vector2 shift = (Vector2)((EndPoint - StartPoint).normalized * spearPeakOffset);
            end += shift;

            // The damage point is read from the target before EndPoint is replaced, so the damage
            // stays on the target rather than at the pushed-out end.
            start = EndPoint;
            damageEndPoint.x = start.x + damageXOffset;
            damageEndPoint.y = start.y + damageYOffset;

            start.x = end.x;
            start.y = end.y;
            start.z += depthOffset;

            EndPoint = start;

            damageEndPoint.z = start.z;

            GameObject coroutinerObject = new GameObject("coroutiner");
            coroutiner = coroutinerObject.AddComponent<AbilityActiveVisual.CoroutineHost>();
            PlaceObjectInSelf(coroutinerObject);

            // Only the main effect spawns the caster container; other shots leave castHero null
            // and grab no animations.
            if (IsMainEffect)
            {
                castHero = BuildContainer(StartPoint, castHeroPrefab);
                grabber.GrabAnimationsFromObject(castHero.gameObject, true, 0);
            }

            if (castHero != null && castHeroSibling == 0)
            {
                castHeroSibling = castHero.GetSiblingIndex();
            }

            grabber.PlayGrabbedAnimations(coroutiner, 1.0f, -1f, 0f);
            coroutiner.StartCoroutine(DeactivateWithDelay(animationLength));

            // Enemy attacks use their own base delay, and each shot is staggered by
            // spearFlyInterval; e.g. damageDelay 0.5, ShotIndex 2 and interval 0.15 give 0.8 s.
            float delay = isEnemy ? damageDelayEnemyAttack : damageDelay;
            startDelay = delay + spearFlyInterval * ShotIndex;
        }


        protected override bool Wait()
        {
            // Each call subtracts one frame's time and keeps waiting while any of the delay
            // remains.
            startDelay -= Time.deltaTime;
            bool wait = startDelay > 0.0f;

            return wait;
        }

        protected override void FlyStart()
        {
            base.FlyStart();         
            // The damage effect appears when the flight starts, not when it ends, and uses the
            // prefab's own rotation.
            damageEffect = BuildContainerBase(damageEndPoint, damageEffectPrefab, damageEffectPrefab.rotation);
        }

        private IEnumerator DeactivateWithDelay(float delay)
        {
            while (delay > 0.0f)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            // This coroutine runs on the helper host, so destroying that host comes last, after
            // the containers and the deactivate event.
            DestroyContainers();
            OnDeactivate();
            if (coroutiner != null)
                Destroy(coroutiner.gameObject);
        }

        protected override void OnEffectCancel()
        {
            base.OnEffectCancel();
            // Cancelling snaps to the pushed-out end point and finishes the flight at once.
            Fly(EndPoint);
            
            FlyEnd();
        }
    }
}
