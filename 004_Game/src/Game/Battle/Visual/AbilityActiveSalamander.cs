/*
 * Throws staggered spears from the caster toward a target. Prepare shifts the start by the cast
 * offsets, pushes the end past the target by spearPeakOffset, keeps the target in
 * originalEndPoint, and starts a child CoroutineHost that ends the whole effect after
 * animationLength. Wait holds each shot back by a delay that grows with ShotIndex, then builds the
 * spear; FlyEnd places the damage effect on the target itself.
 */
namespace Game.Battle.Visual {
    using System.Collections;
    using UnityEngine;

    public class AbilityActiveSalamander : AbilityActiveP2PVisual {
        [Header("Offsets"), SerializeField]
        private float castHeroXOffset;
        [SerializeField]
        private float castHeroYOffset;
        [SerializeField]
        private float spearPeakOffset;

        [Header("Prefabs"), SerializeField]
        private Transform castHeroPrefab;
        [SerializeField]
        private Transform spearPrefab;
        [SerializeField]
        private Transform damageEffectPrefab;

        private AbilityActiveVisual.CoroutineHost coroutiner;
        private Transform shell;
        private Transform castHero;
        private Transform damageEffect;

        private float startDelay;
        private int castHeroSibling;
        
        [SerializeField, Header("Delays")]
        private float spearCreateDelay = 1.5f;
        [SerializeField]
        private float spearFlyInterval = .15f;
        [SerializeField]
        private float animationLength = 5.0f;

        private AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();
        private Vector3 originalEndPoint = Vector3.zero;

        public bool IsMainEffect { get; set; }

        public int ShotIndex { get; set; }

        public bool IsPlayerAttack { get; set; }

        protected override void Prepare() {
            base.Prepare();

            var startPoint = this.StartPoint;
            startPoint.x += this.IsPlayerAttack ? this.castHeroXOffset : this.castHeroXOffset;
            startPoint.y += this.IsPlayerAttack ? this.castHeroYOffset : this.castHeroYOffset;
            startPoint.z += this.depthOffset;
            this.StartPoint = startPoint;

            Vector3 spearEndPoint = this.EndPoint;

            Vector2 point = spearEndPoint;
            // The push follows the start-to-end direction: start (0,0), end (3,4) and an offset of
            // 1 move the end to (3.6,4.8). The direction is normalized with z included, so a z gap
            // shortens the xy push.
            Vector2 increase = ((this.EndPoint - this.StartPoint).normalized * this.spearPeakOffset);
            point += increase;

            Vector3 endPoint = this.EndPoint;
            // originalEndPoint keeps the target's xy but takes the depth-shifted z set below.
            this.originalEndPoint.x = endPoint.x;
            this.originalEndPoint.y = endPoint.y;
            endPoint.x = point.x;
            endPoint.y = point.y;
            endPoint.z += this.depthOffset;
            this.EndPoint = endPoint;
            this.originalEndPoint.z = endPoint.z;
            
            // A separate child object hosts the teardown coroutine and is destroyed when that
            // coroutine finishes.
            var coroutinerObject = new GameObject("coroutiner");
            this.coroutiner = coroutinerObject.AddComponent<CoroutineHost>();
            this.PlaceObjectInSelf(coroutinerObject);

            // Only the main instance shows the casting hero.
            if (this.IsMainEffect) {
                this.castHero = this.BuildContainer(this.StartPoint, this.castHeroPrefab, false);
            }
            
            this.coroutiner.StartCoroutine(this.DeactivateWithDelay(this.animationLength));
            
            // Shots are staggered: with the defaults, shot 3 waits 1.5 + 0.15 × 3 = 1.95 s.
            this.startDelay = this.spearCreateDelay + this.spearFlyInterval * this.ShotIndex;
        }

        protected override bool Wait() {
            // Counts down by frame time on each call; the call that reaches zero or below builds
            // and aims the spear and returns false.
            this.startDelay -= Time.deltaTime;
            bool wait = this.startDelay > 0;
            
            if (!wait) {
                this.shell = this.BuildContainer(this.StartPoint, this.spearPrefab, false);
                this.shell.rotation = Quaternion2DHelper.RotationWithDirection(this.EndPoint - this.StartPoint, -90f * Mathf.Deg2Rad);
	        }
	        
	        return wait;
        }
        
        protected override void FlyEnd() {
            base.FlyEnd();
            var dmgRotation = this.damageEffectPrefab.rotation;
            // The damage effect lands on the target, not on the pushed end point, and uses the
            // prefab's own rotation.
            this.damageEffect = this.BuildContainerBase(this.originalEndPoint, this.damageEffectPrefab, dmgRotation, false);
        }

        private IEnumerator DeactivateWithDelay(float delay) {
            while (delay > 0) {
                delay -= Time.deltaTime;
                yield return null;
            }
		
            this.DestroyContainers();
            this.OnDeactivate();
            UnityEngine.Object.Destroy(this.coroutiner.gameObject);
        }

        protected override void OnEffectCancel() {
            base.OnEffectCancel();
            this.Fly(this.EndPoint);
            this.FlyEnd();
        }
    }
}
