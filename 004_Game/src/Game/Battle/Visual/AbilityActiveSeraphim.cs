/*
 * Draws the caster icon at once, then a middle effect after middleDelay, a damage effect at the
 * shifted EndPoint after damageDelay, and after animationTime clears all containers and
 * deactivates. The middle and damage pieces use the enemy offsets when isEnemy.
 */
namespace Game.Battle.Visual {
    using UnityEngine;

    public class AbilityActiveSeraphim : AbilityActiveIdleVisual {
        [Header("Prefabs")]
        [SerializeField]
        private Transform iconPrefab;
        [SerializeField]
        private Transform middlePrefab;
        [SerializeField]
        private Transform damagePrefab;
        [Header("Offsets")]
        [SerializeField]
        private float centerYOffset;
        [SerializeField]
        private float centerYOffsetEnemy;
        [SerializeField]
        private float damageYOffset;
        [SerializeField]
        private float damageYOffsetEnemy;
        [Header("Delays")]
        [SerializeField]
        private float animationTime = 4f;
        [SerializeField]
        private float middleDelay = 0.4f;
        [SerializeField]
        private float damageDelay = 1.9f;
        [System.NonSerialized]
        public Vector3 EndPoint;

        public HeroIcon CasterHero { get; set; }

        protected override void OnShow() {
            base.OnShow();
            // Point is taken from CasterHero's icon on each show.
            this.Point = AbilityVisual.PositionOfHeroIcon(this.CasterHero);
            this.Point = new Vector3(this.Point.x, this.Point.y, this.Point.z + this.depthOffset);
            this.BuildContainer(this.Point, this.iconPrefab, true);

            // Copied before EndPoint gets the damage offset, so the middle effect uses the
            // unshifted target plus its own center offset.
            var centerPoint = this.EndPoint;
            var centerYOffset = this.isEnemy ? this.centerYOffsetEnemy : this.centerYOffset;
            centerPoint.y += centerYOffset;
            
            this.StartCoroutine(this.InvokeActionAfterDelay(this.middleDelay, () => {
                var middle = this.BuildContainer(centerPoint, this.middlePrefab, true);
                // Enemy casts turn the middle effect upside down.
                if (this.isEnemy) middle.rotation = UnityEngine.Quaternion.Euler(0, 0, 180);
            }));
            
            var damageYOffset = this.isEnemy ? this.damageYOffsetEnemy : this.damageYOffset;
            // The offsets are added to the field in place, so each show shifts EndPoint again from
            // its current value; the damage callback reads it when it fires.
            this.EndPoint = new Vector3(this.EndPoint.x, this.EndPoint.y + damageYOffset, this.EndPoint.z + this.depthOffset);
            
            this.StartCoroutine(this.InvokeActionAfterDelay(this.damageDelay, () => {
                this.BuildContainer(this.EndPoint, this.damagePrefab, false);
            }));
            
            this.StartCoroutine(this.InvokeActionAfterDelay(this.animationTime, () => {
                this.DestroyContainers();
                this.OnDeactivate();
            }));
        }
    }
}
