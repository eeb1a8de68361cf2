/*
 * Drives a point-to-point fireball. Prepare turns the effect round for enemy attacks and shifts
 * EndPoint, then spawns the fireball particles and a cast-hero container at StartPoint. It also
 * starts two countdowns on a separate coroutine-host object. The flight callbacks move the
 * fireball and destroy it on arrival. The first countdown spawns the damage animator at EndPoint,
 * and the second removes every spawned object and calls OnDeactivate.
 */
using HAPClient;
using Match3.Runes;
using System.Collections;
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityActiveFireballVisualReskin7 : AbilityActiveP2PVisual
    {
        [SerializeField]
        float targetYOffset = 1f;
        [SerializeField]
        float targetXOffset;
        [SerializeField]
        float animationLength = 5f;

        [SerializeField]
        Transform castHeroPrefab;
        [SerializeField]
        ParticleSystem fireballPrefab;
        [SerializeField]
        Animator damageAnimator;

        public bool IsMainEffect { get; set; }
        public bool IsPlayerAttack { get; set; }

        AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();

        ParticleSystem fireball, bigbang;
        Transform fireballTransform, bigbangTransform;
        Transform castHero;
        Animator bangA;

        /// <summary>
        /// Child object that runs this effect's coroutines and animation playback;
        /// DeactivateWithDelay destroys it last.
        /// </summary>
        AbilityActiveVisual.CoroutineHost coroutiner;

        protected override void Prepare()
        {
            base.Prepare();

            // Runs before anything is spawned, so the root rotation and the shifted EndPoint are
            // in place by the time InitDamage reads EndPoint.
            SetOffsetsAndRotations();

            fireball = Instantiate(fireballPrefab,
                                   StartPoint + Vector3.forward * depthOffset,
                                   Quaternion.identity);

            PlaceObjectInSelf(fireball, true);

            fireballTransform = fireball.transform;

            GameObject coroutinerContainer = new GameObject("coroutiner");
            coroutiner = coroutinerContainer.AddComponent<AbilityActiveVisual.CoroutineHost>();
            PlaceObjectInSelf(coroutinerContainer, true);

            castHero = BuildContainer(StartPoint + Vector3.forward * depthOffset, castHeroPrefab);

            grabber.GrabAnimationsFromObject(castHero.gameObject, true);
            grabber.PlayGrabbedAnimations(coroutiner, 1, -1, 0);

            // DeactivateWithDelay destroys bangA, so animationLength (5 by default) has to outlast
            // DelayBeforePlayDamageAnimation for InitWithDelay to have created it first.
            coroutiner.StartCoroutine(DeactivateWithDelay(animationLength));
            coroutiner.StartCoroutine(InitWithDelay(DelayBeforePlayDamageAnimation));
        }

        private void InitDamage()
        {
            bangA = Instantiate(damageAnimator);
            // Takes the first particle system among all children, inactive ones included, and
            // moves only that system to EndPoint; the animator root keeps the position Instantiate
            // gave it.
            bigbang = bangA.GetComponentsInChildren<ParticleSystem>(true)[0];

            PlaceObjectInSelf(bangA, true);

            bigbangTransform = bigbang.transform;
            bigbangTransform.position = EndPoint + Vector3.forward * depthOffset;
        }

        protected IEnumerator InitWithDelay(float delay)
        {
            // Counts down scaled frame time. A delay of zero or less skips the loop, so InitDamage
            // runs at once, inside StartCoroutine during Prepare.
            while (delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            InitDamage();
        }

        IEnumerator DeactivateWithDelay(float delay)
        {
            while (delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            DestroyContainers();
            OnDeactivate();

            Destroy(bangA.gameObject);
            Destroy(coroutiner.gameObject);
        }

        protected override void FlyStart()
        {
            base.FlyStart();

            ParticleSystem fireParticles = fireballTransform.GetComponentsInChildren<ParticleSystem>(true)[0];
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
            // Cancelling snaps the fireball to EndPoint and then removes it, as a normal arrival
            // would.
            Fly(EndPoint);
            FlyEnd();
        }

        void SetOffsetsAndRotations()
        {
            // Enemy attacks turn the whole effect 180 degrees; angle holds the same choice in
            // radians for the cosines below.
            float zAngle = IsPlayerAttack ? 0f : 180f;
            float angle = IsPlayerAttack ? 0f : Mathf.PI;

            transform.eulerAngles = Vector3.forward * zAngle;

            // cos(0) is 1 and cos(PI) is -1, so both offsets flip with the side. For a player
            // attack with the defaults (x 0, y 1), EndPoint moves 1 unit down; for an enemy attack
            // it moves 1 unit up.
            EndPoint += Mathf.Cos(angle) * targetXOffset * Vector3.left;
            EndPoint += -Mathf.Cos(angle) * targetYOffset * Vector3.up;
        }
    }
}
