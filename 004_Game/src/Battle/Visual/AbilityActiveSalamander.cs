/*
 * Animates one salamander spear shot. Prepare shifts the start by the cast-hero offsets and moves
 * the flight end along the shot direction by spearPeakOffset, keeping the unshifted target for the
 * damage effect. It also creates a private coroutine host and, for the main effect only, spawns
 * the cast hero. Wait delays the spear by spearCreateDelay plus spearFlyInterval per ShotIndex,
 * then builds it aimed at the end. FlyEnd places the damage effect, and a fixed animationLength
 * timer destroys all containers, deactivates and removes the host.
 */
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveSalamander : AbilityActiveP2PVisual
    {
        [SerializeField]
        [Header("Prefabs")]
        private Transform castHeroPrefab;

        [SerializeField]
        private Transform spearPrefab;

        [SerializeField]
        private Transform damageEffectPrefab;

        [SerializeField]
        [Header("Offsets")]
        private float castHeroXOffset;

        [SerializeField]
        private float castHeroYOffset;

        [SerializeField]
        private float spearPeakOffset;

        [SerializeField]
        private float spearFlyInterval = 0.15f;

        [SerializeField]
        private float animationLength = 5;

        [SerializeField]
        [Header("Delays")]
        private float spearCreateDelay = 1.5f;

        private MonoBehaviour coroutiner;
        private Transform shell;
        private Transform castHero;
        private Transform damageEffect;
        private AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();
        private float startDelay;
        private int castHeroSibling = 0;
        private Vector3 originalEndPoint = Vector3.zero;

        public bool IsMainEffect { get; set; }

        public int ShotIndex { get; set; }

        public bool IsPlayerAttack { get; set; }

        protected override void Prepare()
        {
            base.Prepare();

            var sp = StartPoint;
            sp.x += IsPlayerAttack ? castHeroXOffset : castHeroXOffset;
            sp.y += IsPlayerAttack ? castHeroYOffset : castHeroYOffset;
            sp.z += depthOffset;
            StartPoint = sp;

            Vector2 ep = EndPoint;
            // Example: start (0, 0), end (3, 4) and spearPeakOffset -1 give an addition of (-0.6,
            // -0.8), so the flight ends at (2.4, 3.2). The direction is normalized in 3D, so any z
            // gap shortens the shift.
            var addition = (Vector2)((EndPoint - StartPoint).normalized * spearPeakOffset);
            ep += addition;

            sp = EndPoint;

            // originalEndPoint keeps the target's x and y from before the shift, together with the
            // offset z; FlyEnd places the damage effect there.
            originalEndPoint.x = sp.x;
            originalEndPoint.y = sp.y;

            sp.x = ep.x;
            sp.y = ep.y;
            sp.z += depthOffset;
            EndPoint = sp;
            originalEndPoint.z = sp.z;

            // A bare CoroutineHost under this visual runs the grabbed animations and the
            // deactivation timer, and is destroyed when that timer ends.
            var container = new GameObject("coroutiner");
            coroutiner = container.AddComponent<CoroutineHost>();
            PlaceObjectInSelf(container);

            if (IsMainEffect)
            {
                castHero = BuildContainer(StartPoint, castHeroPrefab);
                grabber.GrabAnimationsFromObject(castHero.gameObject, true);
            }

            if (castHero != null && castHeroSibling == 0)
                castHeroSibling = castHero.GetSiblingIndex();

            grabber.PlayGrabbedAnimations(coroutiner, 1, -1);
            coroutiner.StartCoroutine(DeactivateWithDelay(animationLength));

            // Staggers the shots; for example, ShotIndex 2 with default values waits 1.5 + 0.15 ×
            // 2 = 1.8 seconds.
            startDelay = spearCreateDelay + spearFlyInterval * ShotIndex;
        }

        protected override bool Wait()
        {
            // Returns true while still waiting; on the frame the delay runs out, the spear is
            // built at StartPoint facing EndPoint.
            startDelay -= Time.deltaTime;
            var res = startDelay > 0;
            if (!res)
            {
                shell = BuildContainer(StartPoint, spearPrefab);
                shell.rotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, -Mathf.PI / 2);
            }

            return res;
        }

        protected override void FlyEnd()
        {
            base.FlyEnd();
            damageEffect = BuildContainerBase(originalEndPoint, damageEffectPrefab, damageEffectPrefab.rotation);
        }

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

        private class CoroutineHost : MonoBehaviour
        {
        }
    }
}
