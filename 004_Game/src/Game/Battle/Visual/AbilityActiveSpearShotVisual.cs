/*
 * Plays a spear throw from the caster toward a target. Prepare lifts and depth-shifts the start
 * and shortens the flight end along the throw direction, keeping the unshortened target in
 * originalEndPoint. It also sets up a child coroutine host and computes a start delay from
 * ShotIndex. Wait counts that delay down and builds the rotated spear when it runs out. Fly moves
 * the spear unless isAnimPositioning leaves motion to the prefab, and FlyEnd spawns the damage
 * effect at the original target; teardown is timed separately after animationLength.
 */
using System.Collections;
using UnityEngine;

namespace Game.Battle.Visual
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
        [SerializeField]
        private float spearPeakOffset = -1.0f;
        [SerializeField]
        private float spearPathScale = 1f;
        [SerializeField]
        private float iconYOffset;
        [SerializeField]
        private bool isAnimPositioning;
        [SerializeField]
        private float animationLength = 5f;

        public bool IsMainEffect { get; set; }
        public int ShotIndex { get; set; }

        private AbilityActiveVisual.CoroutineHost coroutiner;
        private Transform spear;
        private Transform castHero;
        private Transform damageEffect;
        private AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();
        private Vector3 originalEndPoint = Vector3.zero;

        protected override void Prepare()
        {
            base.Prepare();
            Vector3 start = StartPoint;
            start.y += iconYOffset;
            start.z += depthOffset;
            StartPoint = start;

            // Shortens the flight along the start-to-end direction. With StartPoint (0,0),
            // EndPoint (3,4) and spearPeakOffset -1, the unit direction (0.6,0.8) gives a new end
            // of (2.4,3.2). Only x and y change here.
            Vector2 end = EndPoint;
            Vector2 peakOffset = (EndPoint - StartPoint).normalized * spearPeakOffset;
            end += peakOffset;

            // originalEndPoint keeps the pre-shortening x and y but the depth-shifted z, so the
            // damage effect lands on the real target at the flight's depth.
            Vector3 end3d = EndPoint;
            originalEndPoint.x = end3d.x;
            originalEndPoint.y = end3d.y;
            end3d.x = end.x;
            end3d.y = end.y;
            end3d.z += depthOffset;
            EndPoint = end3d;
            originalEndPoint.z = end3d.z;

            // Animations and the teardown timer run on this child host object, and
            // DeactivateWithDelay destroys it as its last step.
            var coroutinerGO = new GameObject("coroutiner");
            coroutiner = coroutinerGO.AddComponent<AbilityActiveVisual.CoroutineHost>();
            PlaceObjectInSelf(coroutinerGO, true);

            // Only the main effect spawns the caster animation; whatever the grabber holds is
            // played on the host either way.
            if (IsMainEffect)
            {
                castHero = BuildContainer(StartPoint, castHeroPrefab, false);
                grabber.GrabAnimationsFromObject(castHero.gameObject, true, 0f);
            }

            grabber.PlayGrabbedAnimations(coroutiner, 1f, -1f, 0f);

            coroutiner.StartCoroutine(DeactivateWithDelay(animationLength));

            // Shots are staggered by index. With the defaults, ShotIndex 2 waits 1.5 + 0.15 × 2 =
            // 1.8 s.
            startDelay = spearCreateDelay + spearFlyInterval * ShotIndex;
        }

        private float startDelay;
        /// <summary>
        /// Counts startDelay down by frame time. On the call where it reaches zero or below, it
        /// builds the spear at StartPoint and returns false to end the wait.
        /// </summary>
        protected override bool Wait()
        {
            startDelay -= Time.deltaTime;
            bool isWait = startDelay > 0;
            if (!isWait)
            {
                spear = BuildContainer(StartPoint, spearPrefab, false);
                spear.rotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, -Mathf.PI / 2);
                if (isAnimPositioning)
                {
                    // Stretches the spear by spearPathScale divided by the absolute cosine of its
                    // z rotation. For example, a 60° rotation gives cos 0.5, which doubles the
                    // scale when spearPathScale is 1.
                    spear.localScale *= (spearPathScale / Mathf.Abs(Mathf.Cos(spear.eulerAngles.z * Mathf.Deg2Rad)));
                }
            }
            return isWait;
        }

        protected override void Fly(Vector3 position)
        {
            // When isAnimPositioning is set, neither base.Fly nor the spear move is done here.
            if (!isAnimPositioning)
            {
                base.Fly(position);
                // Lowers z by the same depthOffset that Prepare added to both endpoints.
                if (spear != null)
                    spear.position = position - Vector3.forward * depthOffset;
            }
        }

        protected override void FlyEnd()
        {
            base.FlyEnd();
            if (damageEffectPrefab != null)
            {
                damageEffect = BuildContainer(originalEndPoint, damageEffectPrefab, false);
            }
        }

        private IEnumerator DeactivateWithDelay(float delay)
        {
            while (delay > 0.0f)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            DestroyContainers();
            OnDeactivate();
            Destroy(coroutiner.gameObject);
        }
        
        /// <summary>
        /// Cancel jumps to the shortened EndPoint and runs FlyEnd, so the damage effect still
        /// appears at originalEndPoint.
        /// </summary>
        protected override void OnEffectCancel()
        {
            base.OnEffectCancel();
            Fly(EndPoint);
            FlyEnd();
        }
    }
}
