/*
 * Throws an ice spear from a raised start point to a point just past the target, then plays hand
 * and impact effects at the real target. Prepare adjusts both points and spawns the cast hero for
 * the main effect only. Wait holds each shot back by a delay that grows with ShotIndex, then
 * builds the spear. FlyStart schedules the damage hands shortly before landing and FlyEnd spawns
 * the impact. A coroutine host ends everything after animationLength.
 */
using HAPClient;
using System.Collections;
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityActiveFreezingVisual : AbilityActiveP2PVisual
    {
        [SerializeField]
        float spearCreateDelay = 1.65f;
        [SerializeField]
        float startPointHeightOffset = -0.25f;
        [SerializeField]
        float damageEffectShowDelay = 0.25f;
        [SerializeField]
        float endPositionHeightOffset = 0.1f;
        [SerializeField]
        float animationLength = 5f;

        [SerializeField]
        Transform spearPrefab;
        [SerializeField]
        Transform castHeroPrefab;
        [SerializeField]
        Transform damageEffectPrefab;
        [SerializeField]
        Transform damageHandsPrefab;
        [SerializeField]
        float spearFlyInterval;
        [SerializeField]
        float spearPeakOffset;

        public bool IsMainEffect { get; set; }
        public int ShotIndex { get; set; }

        AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();

        AbilityActiveVisual.CoroutineHost coroutiner;
        Transform spear, castHero, damageEffect, damageHands;

        /// <summary>
        /// The real target raised by endPositionHeightOffset, at the spear's depth. Impact effects
        /// are placed here, while the spear itself flies to the overshot EndPoint.
        /// </summary>
        Vector3 originalEndPoint = Vector3.zero;

        float startDelay;

        protected override void Prepare()
        {
            base.Prepare();

            Vector3 newPos = StartPoint;
            newPos.z += depthOffset;
            newPos.y += startPointHeightOffset;

            StartPoint = newPos;

            // Extends the flight past the target by spearPeakOffset along the flight direction.
            // Take a target straight above a start at the same depth, spearPeakOffset 1 and the
            // default 0.1 height offset: an EndPoint at y 4 becomes y 5.1, while originalEndPoint
            // stays at y 4.1.
            Vector2 peakTarget = EndPoint + (EndPoint - StartPoint).normalized * spearPeakOffset;
            newPos = EndPoint;
            originalEndPoint.x = newPos.x;
            originalEndPoint.y = newPos.y + endPositionHeightOffset;
            newPos.x = peakTarget.x;
            newPos.y = peakTarget.y + endPositionHeightOffset;

            newPos.z += depthOffset;

            EndPoint = newPos;

            originalEndPoint.z = newPos.z;

            GameObject coroutinerContainer = new GameObject("coroutiner");
            coroutiner = coroutinerContainer.AddComponent<AbilityActiveVisual.CoroutineHost>();
            PlaceObjectInSelf(coroutinerContainer, true);

            // Only the main effect shows the cast hero; for other shots the grabber may have
            // nothing to play.
            if (IsMainEffect)
            {
                castHero = BuildContainer(StartPoint, castHeroPrefab);
                castHero.position += new Vector3(0f, 0f, 1f);

                grabber.GrabAnimationsFromObject(castHero.gameObject, true);
            }

            grabber.PlayGrabbedAnimations(coroutiner, 1, -1, 0);

            coroutiner.StartCoroutine(DeactivateWithDelay(animationLength));

            // Staggers repeated shots. With the default 1.65 and an interval of 0.3, shot 2 waits
            // 1.65 + 0.3 × 2 = 2.25 seconds.
            startDelay = spearCreateDelay + spearFlyInterval * ShotIndex;
        }

        protected override bool Wait()
        {
            startDelay -= Time.deltaTime;

            // Returns true while the shot must keep waiting. On the frame the countdown reaches
            // zero, the spear is built at StartPoint, aimed along the flight line, and false is
            // returned.
            bool shouldStay = startDelay > 0;
            if (!shouldStay)
            {
                spear = BuildContainer(StartPoint, spearPrefab);
                spear.rotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, -Mathf.PI * 0.5f);
            }

            return shouldStay;
        }

        protected override void FlyStart()
        {
            base.FlyStart();

            coroutiner.StartCoroutine(ShowDamageHands());
        }

        protected override void Fly(Vector3 position)
        {
            base.Fly(position);

            spear.position = position;
        }

        protected override void FlyEnd()
        {
            base.FlyEnd();

            // The impact appears at the real target, not at the overshot end of the flight.
            damageEffect = BuildContainer(originalEndPoint, damageEffectPrefab);
        }

        IEnumerator ShowDamageHands()
        {
            // The hands appear damageEffectShowDelay before landing. With flyTime 1 and the
            // default 0.25 they appear 0.75 seconds into the flight, and a flyTime below the delay
            // shows them at once.
            float delay = flyTime - damageEffectShowDelay;

            while(delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            damageHands = BuildContainer(originalEndPoint, damageHandsPrefab, true);
        }

        IEnumerator DeactivateWithDelay(float delay)
        {
            while(delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            DestroyContainers();
            OnDeactivate();

            // The host is destroyed last because this coroutine runs on it.
            Destroy(coroutiner.gameObject);
        }

        protected override void OnEffectCancel()
        {
            base.OnEffectCancel();
            // Cancelling jumps the spear to EndPoint and spawns the impact at once.
            Fly(EndPoint);
            FlyEnd();
        }
    }
}
