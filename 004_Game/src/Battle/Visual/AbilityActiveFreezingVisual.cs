/*
 * Shows a spear attack with a delayed launch. Prepare shifts both ends of the path, keeps a copy
 * of the target without the peak push, optionally spawns the caster animation, and schedules a
 * self-cleanup after animationLength seconds. Wait counts down a per-shot delay and builds the
 * spear when it reaches zero, and Fly moves the spear. FlyStart and FlyEnd place the hand and
 * impact effects at the kept target rather than at the shifted EndPoint. Shots are staggered by
 * ShotIndex, and only an instance with IsMainEffect set spawns the caster.
 */
using System.Collections;
using Match3;
using Match3.Mechanics;
using Match3.Mechanics.Common;
using Match3.Visual;
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveFreezingVisual : AbilityActiveP2PVisual
    {
        [SerializeField] private Transform spearPrefab = null;
        [SerializeField] private Transform castHeroPrefab = null;
        [SerializeField] private Transform damageEffectPrefab = null;
        [SerializeField] private Transform damageHandsPrefab = null;

        [SerializeField] private float spearCreateDelay = 1.65f;

        /// <summary>
        /// Gap between successive shots; Prepare multiplies it by ShotIndex.
        /// </summary>
        [SerializeField] private float spearFlyInterval;

        [SerializeField] private float startPointHeightOffset = -0.25f;

        [SerializeField] private float damageEffectShowDelay = 0.25f;

        /// <summary>
        /// Distance the flight end is pushed past the target along the start-to-end direction, in x
        /// and y only.
        /// </summary>
        [SerializeField] private float spearPeakOffset;
        
        [SerializeField] private float endPositionHeightOffset = 0.1f;
        [SerializeField] private float animationLength = 5f;
        
        public bool IsMainEffect { get; set; }
        public int ShotIndex { get; set; }
        
        private MonoBehaviour coroutiner;

        private class CoroutineHost : MonoBehaviour
        {
        }

        private Transform spear;
        private Transform castHero;
        private Transform damageEffect;
        private Transform damageHands;

        private float startDelay = 0f;
        
        private AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();
        /// <summary>
        /// Target without the peak push but with the height and depth offsets; the hands and impact
        /// effects are placed here.
        /// </summary>
        private Vector3 originalEndPoint = Vector3.zero;

        protected override void Prepare()
        {
            base.Prepare();
            Vector3 startPointTemp = StartPoint;
            startPointTemp.z += depthOffset;
            startPointTemp.y += startPointHeightOffset;
            StartPoint = startPointTemp;

            Vector2 endPoint = EndPoint;
            // The direction uses the already-shifted StartPoint. Example: taking shifted start
            // (0,0), end (3,4) and spearPeakOffset 1, the unit direction is (0.6,0.8), so the
            // flight ends at (3.6,4.8) before the height offset is added.
            Vector2 offsetTemp = ((Vector2)(EndPoint - StartPoint).normalized) * spearPeakOffset;
            endPoint += offsetTemp;

            Vector3 endPointTemp = EndPoint;
			
            originalEndPoint.x = endPointTemp.x;
            originalEndPoint.y = endPointTemp.y + endPositionHeightOffset;

            endPointTemp.x = endPoint.x;
            endPointTemp.y = endPoint.y + endPositionHeightOffset;
            endPointTemp.z += depthOffset;
            EndPoint = endPointTemp;

            // The kept target takes the flight end's z so both sit at the same depth.
            originalEndPoint.z = endPointTemp.z;

            GameObject go = new GameObject("coroutiner");
            coroutiner = go.AddComponent<CoroutineHost>();
            PlaceObjectInSelf(go);

            if (IsMainEffect)
            {
                castHero = BuildContainer(StartPoint, castHeroPrefab);
                // The caster is placed one unit further along z than StartPoint.
                castHero.position += new Vector3(0, 0, 1);

                grabber.GrabAnimationsFromObject(castHero.gameObject, true, 0f);
            }
            // Runs for every instance, including those that grabbed nothing because IsMainEffect
            // is false.
            grabber.PlayGrabbedAnimations(coroutiner, 1f, -1f);
            coroutiner.StartCoroutine(DeactivateWithDelay(animationLength));

            // Example with the default 1.65 and spearFlyInterval 0.2: shot 0 waits 1.65 s and shot
            // 2 waits 2.05 s.
            startDelay = spearCreateDelay + spearFlyInterval*ShotIndex;
        }

        protected override bool Wait()
        {
            // Each call drains one frame of scaled time and returns true while still waiting; on
            // the call where the countdown ends, the spear is built at StartPoint and aimed along
            // the path with a -90 degree turn.
            startDelay -= Time.deltaTime;
            bool result = startDelay > 0f;

            if (!result)
            {
                spear = BuildContainer(StartPoint, spearPrefab);
                spear.rotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, -90 * Mathf.Deg2Rad);
            }
            return result;
        }

        protected override void FlyStart()
        {
            base.FlyStart();
            coroutiner.StartCoroutine(ShowDamageHands());
        }

        protected override void Fly(Vector3 position)
        {
            base.Fly(position);

            // Guarded because the spear exists only once Wait has finished.
            if (spear != null)
                spear.position = position;
        }

        protected override void FlyEnd()
        {
            base.FlyEnd();
            damageEffect = BuildContainer(originalEndPoint, damageEffectPrefab);
            
        }

        private IEnumerator ShowDamageHands()
        {
            // Timed so the hands appear damageEffectShowDelay seconds before flyTime runs out; if
            // the difference is zero or negative they appear at once.
            float delay = flyTime - damageEffectShowDelay;
            while (delay > 0f)
            {
                delay -= Time.deltaTime;
                yield return null;
            }
            damageHands = BuildContainer(originalEndPoint, damageHandsPrefab, true);
        }

        /// <summary>
        /// Counts scaled time from Prepare, independent of when the spear launches, then removes
        /// everything built and the coroutine host.
        /// </summary>
        private IEnumerator DeactivateWithDelay(float delay)
        {
            while (delay > 0f)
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
