/*
 * Shows a scythe sweep from the caster's icon. OnShow builds icon, smoke, particle and scythe
 * containers at the caster, a bang at a point mirrored to the other side, and stars on each
 * affected hero, collecting their animations in one grabber and playing them together. After
 * animationTime every container is removed and the visual deactivates.
 */
namespace Game.Battle.Visual {
    using System.Collections.Generic;
    using UnityEngine;

    public class AbilityActiveRipperVisual : AbilityActiveIdleVisual {
        [SerializeField]
        private Transform iconPrefab;
        [SerializeField]
        private Transform enemyStarsPrefab;
        [SerializeField]
        private Transform smokePrefab;
        [SerializeField]
        private Transform casterParticlesPrefab;
        [SerializeField]
        private Transform bangPrefab;
        [SerializeField]
        private Transform scythePrefab;
        [SerializeField]
        private float animationTime = 4f;
        
        private AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();

        public HeroIcon CasterHero { get; set; }
        public List<HeroIcon> AffectedHeroes { get;set; }
        
        protected override void OnShow() {
            base.OnShow();

            // Without a caster the previously set Point is kept.
            if (this.CasterHero != null)
            this.Point = AbilityVisual.PositionOfHeroIcon(this.CasterHero);
            
            this.Point = new Vector3(this.Point.x, this.Point.y, this.Point.z + this.depthOffset);
            
            Vector3 originPos = this.Point;
            // The target lies on the vertical center line at the opposite height: a Point of (2,
            // 3, z) gives (0, -3, z).
            Vector3 destPos = new Vector3(0, -this.Point.y, this.Point.z);

            var icon = this.BuildContainer(originPos, this.iconPrefab, false);
            this.grabber.GrabAnimationsFromObject(icon.gameObject);

            var smoke = this.BuildContainer(originPos, this.smokePrefab, false);
            this.grabber.GrabAnimationsFromObject(smoke.gameObject);

            var particles = this.BuildContainer(originPos, this.casterParticlesPrefab, false);
            this.grabber.GrabAnimationsFromObject(particles.gameObject);

            var scythe = this.BuildContainer(originPos, this.scythePrefab, false);
            
            // Enemy casts flip the scythe on y and use +90 instead of -90 degrees, so the mirrored
            // blade still faces the target.
            float angle = -90;
            if (this.isEnemy) {
                scythe.localScale = new Vector3(1, -1, 1);
                angle = -angle;
            }

            scythe.localRotation = Quaternion2DHelper.RotationWithDirection(destPos - this.Point, angle * Mathf.Deg2Rad);
            this.grabber.GrabAnimationsFromObject(scythe.gameObject);
            
            var bang = this.BuildContainer(destPos, bangPrefab, false);
            this.grabber.GrabAnimationsFromObject(bang.gameObject);

            // A null list or null entries are skipped, so stars appear only on heroes that are
            // present.
            if (this.AffectedHeroes != null)
            foreach (var affectedHero in this.AffectedHeroes) {
                if (affectedHero != null) {
                    var enemyPos = affectedHero.Position;
                    enemyPos.z += this.depthOffset;
                    var enemyStar = this.BuildContainer(enemyPos, this.enemyStarsPrefab, false);
                    this.grabber.GrabAnimationsFromObject(enemyStar.gameObject);
                }
            }
            
            this.grabber.PlayGrabbedAnimations(this, 1f, -0.5f);

            this.StartCoroutine(this.InvokeActionAfterDelay(this.animationTime, () => {
                this.DestroyContainers();
                this.OnDeactivate();
            }));
        }
    }
}
