/*
 * Plays a reskinned fireball that runs on its own timers. Prepare offsets and rotates the effect
 * by attacker side, spawns the fireball and a caster animation, and starts two coroutines on a
 * separate host object. One coroutine spawns the damage animator at EndPoint after
 * DelayBeforePlayDamageAnimation. The other, after animationLength seconds, destroys containers,
 * the damage animator and the host, then calls OnDeactivate. Fly moves the fireball and FlyEnd
 * only destroys it, so damage and cleanup timing come from the coroutines rather than from the
 * flight.
 */
using System.Collections;
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveFireballVisualReskin7 : AbilityActiveP2PVisual
    {
        [SerializeField] private Transform castHeroPrefab;
        [SerializeField] private ParticleSystem fireballPrefab;
        [SerializeField] private Animator damageAnimator;

        [SerializeField] private float targetYOffset = 1.0f;

        [SerializeField] private float targetXOffset = 0.0f;
        [SerializeField] private float animationLength = 5f;

        public bool IsMainEffect { get; set; }

        public bool IsPlayerAttack { get; set; }

        private ParticleSystem fireball;
        private ParticleSystem bigbang;

        private Transform fireballTransform = null;
        private Transform bigbangTransform = null;
        
        /// <summary>
        /// Collects the animations under the caster object in Prepare and replays them, with the
        /// coroutine host passed in to run them.
        /// </summary>
        private AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();
        private MonoBehaviour coroutiner;

        /// <summary>
        /// Empty component used only to own coroutines; it lives on its own child GameObject, and
        /// destroying that object in DeactivateWithDelay also stops its coroutines.
        /// </summary>
        private class CoroutineHost : MonoBehaviour
        {
        }

        private Transform castHero;
        private Animator bangA;

        protected override void Prepare()
        {
            base.Prepare();
            // Runs before anything is spawned because it rotates this transform and shifts
            // EndPoint, which InitDamage later reads.
            SetOffsetsAndRotations();
            fireball = (ParticleSystem) Instantiate(fireballPrefab, StartPoint + Vector3.forward * depthOffset, Quaternion.identity);
            PlaceObjectInSelf(fireball);

            fireballTransform = fireball.transform;

            GameObject go = new GameObject("coroutiner");
            coroutiner = go.AddComponent<CoroutineHost>();
            PlaceObjectInSelf(go);

            castHero = BuildContainer(StartPoint + Vector3.forward * depthOffset, castHeroPrefab);
            grabber.GrabAnimationsFromObject(castHero.gameObject, true, 0f);
            grabber.PlayGrabbedAnimations(coroutiner, 1f, -1f);

            coroutiner.StartCoroutine(DeactivateWithDelay(animationLength));
            coroutiner.StartCoroutine(InitWithDelay(DelayBeforePlayDamageAnimation));
        }

        private void InitDamage()
        {
            bangA = (Animator)Instantiate(damageAnimator);
            // Takes the first ParticleSystem under the animator, inactive ones included; the
            // prefab needs at least one, or the index throws.
            bigbang = bangA.GetComponentsInChildren<ParticleSystem>(true)[0];
            PlaceObjectInSelf(bangA);
            bigbangTransform = bigbang.transform;
            bigbangTransform.position = EndPoint + Vector3.forward * depthOffset;
        }

        protected IEnumerator InitWithDelay(float delay)
        {
            // Counts down by scaled frame time, one frame per step; a delay of zero or less skips
            // the loop and acts in the same frame the coroutine starts.
            while (delay > 0f)
            {
                delay -= Time.deltaTime;
                yield return null;
            }
            InitDamage();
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
            // bangA is set only by InitDamage, so this line expects the damage delay to have run
            // out before animationLength does (5 seconds by default).
            Destroy(bangA.gameObject);
            Destroy(coroutiner.gameObject);
        }

        protected override void FlyStart()
        {
            base.FlyStart();
            ParticleSystem ps = fireballTransform.GetComponentsInChildren<ParticleSystem>(true)[0];
        }

        protected override void Fly(Vector3 position)
        {
            base.Fly(position);

            fireballTransform.position = position;
        }

        protected override void FlyEnd()
        {
            base.FlyEnd();
            Destroy(fireball.gameObject);
            fireball = null;
        }

        protected override void OnEffectCancel()
        {
            base.OnEffectCancel();
            Fly(EndPoint);
            FlyEnd();
        }

        private void SetOffsetsAndRotations()
        {
            // An enemy attack is turned 180 degrees around z; the same angle is also kept in
            // radians so Mathf.Cos yields 1 for the player and -1 for the enemy.
            float zEulerAngle = (IsPlayerAttack) ? 0f : 180f;
            float eulerAngle = (IsPlayerAttack) ? 0f : (float)System.Math.PI;
            transform.eulerAngles = Vector3.forward*zEulerAngle;
            // For the player, cos is 1: EndPoint moves targetXOffset to the left and targetYOffset
            // down. For the enemy both shifts flip, so with the defaults (x 0, y 1) the target
            // moves 1 unit up instead of down.
            EndPoint += Mathf.Cos(eulerAngle)*(targetXOffset*Vector3.left);
            EndPoint += (-Mathf.Cos(eulerAngle))*(targetYOffset*Vector3.up);
        }
    }
}
