/*
 * Turns this effect object into a short-lived child of the visual: Execute places it, resets its
 * scale to one after placement, and schedules its own destruction after iconEffectLifeTime.
 */
namespace Game.Battle.Visual {
    using UnityEngine;

    public class AbilityActivePowerfulBiteEffectVisual : AbilityActiveVisual {
        [SerializeField]
        private float delay = 1f;
        public float Delay { get { return this.delay; } }
        [SerializeField]
        private float iconEffectLifeTime = 1f;
        public HeroIcon CasterIcon { get; set; }
        
        public override void Execute(bool isEnemy) {
            base.Execute(isEnemy);
            this.PlaceObjectInSelf(this.gameObject);
            this.gameObject.transform.localScale = Vector3.one;
            Destroy(this.gameObject, this.iconEffectLifeTime);
        }

    }
}
