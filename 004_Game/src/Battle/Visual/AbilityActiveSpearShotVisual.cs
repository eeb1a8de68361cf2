/*
 * Animates one spear in a volley. Prepare adds depthOffset to the start and moves the flight end
 * along the shot direction by spearPeakOffset, keeping the unshifted target in originalEndPoint.
 * It also creates a private coroutine host and, for the main effect only, spawns the cast hero.
 * Wait holds each spear for spearCreateDelay plus spearFlyInterval per ShotIndex before building
 * it, Fly moves it, and FlyEnd places the damage effect at the original target. A fixed
 * animationLength timer on the host destroys the containers, deactivates and removes the host.
 */
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveSpearShotVisual : AbilityActiveP2PVisual
    {
        [SerializeField]
        private Transform spearPrefab;

        [SerializeField]
        private Transform castHeroPrefab;

        [SerializeField]
        private Transform damageEffectPrefab;
        
        [SerializeField]
        private float spearCreateDelay = 1.5f;

        [SerializeField]
        private float spearFlyInterval = 0.15f;

        /// <summary>
        /// With the default of -1, the flight end is pulled 1 unit back toward the start; for
        /// example, start (0, 0) and end (3, 4) give a flight end of (2.4, 3.2).
        /// </summary>
        [SerializeField]
        private float spearPeakOffset = -1;

        [SerializeField]
        private float animationLength = 5;

        private MonoBehaviour coroutiner;
        private Transform spear;
        private Transform castHero;
        private Transform damageEffect;
        private AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();
        private float startDelay;
        private Vector3 originalEndPoint = Vector3.zero;

        /// <summary>
        /// An empty MonoBehaviour whose only job is to host the coroutine and animations, placed
        /// under this visual.
        /// </summary>
        private class Coroutiner : MonoBehaviour
        {
        }

        public bool IsMainEffect { get; set; }

        public int ShotIndex { get; set; }

        protected override void Prepare()
        {
            base.Prepare();
            
            var sp = StartPoint;
            sp.z += depthOffset;
            StartPoint = sp;

            Vector2 ep = EndPoint;
            var addition = (Vector2)((EndPoint - StartPoint).normalized * spearPeakOffset);
            ep += addition;
            
            sp = EndPoint;
            
            originalEndPoint.x = sp.x;
            originalEndPoint.y = sp.y;
            
            sp.x = ep.x;
            sp.y = ep.y;
            sp.z += depthOffset;
            EndPoint = sp;
            originalEndPoint.z = sp.z;

            var container = new GameObject("coroutiner");
            coroutiner = container.AddComponent<Coroutiner>();
            PlaceObjectInSelf(container);

            if (IsMainEffect)
            {
                castHero = BuildContainer(StartPoint, castHeroPrefab);
                grabber.GrabAnimationsFromObject(castHero.gameObject, true);
            }

            grabber.PlayGrabbedAnimations(coroutiner, 1, -1);
            coroutiner.StartCoroutine(DeactivateWithDelay(animationLength));

            // Example: ShotIndex 3 with default values waits 1.5 + 0.15 × 3 = 1.95 seconds before
            // the spear appears.
            startDelay = spearCreateDelay + spearFlyInterval * ShotIndex;
        }

        protected override bool Wait()
        {
            // Returns true while waiting; the spear is built once the countdown reaches zero or
            // below.
            startDelay -= Time.deltaTime;
            var res = startDelay > 0;
            if (!res)
            {
                spear = BuildContainer(StartPoint, spearPrefab);
                spear.rotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, -Mathf.PI/2);
            }

            return res;
        }

        protected override void FlyStart()
        {
            base.FlyStart();
        }

        protected override void Fly(Vector3 position)
        {
            base.Fly(position);
            // Undoes the depth offset added in Prepare, so the spear flies at the path's z minus
            // depthOffset. The spear may not exist yet if the effect ends before Wait builds it.
            if (spear != null)
                spear.position = position - Vector3.forward * depthOffset;
        }

        protected override void FlyEnd()
        {
            base.FlyEnd();
            damageEffect = BuildContainer(originalEndPoint, damageEffectPrefab);
        }

        /// <summary>
        /// Counts down frame by frame from Prepare, so one timer covers the cast, the wait and the
        /// flight together.
        /// </summary>
        private System.Collections.IEnumerator DeactivateWithDelay(float delay)
        {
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
