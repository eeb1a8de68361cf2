/*
 * Holds a configurable delay, exposed read-only, and a caster icon for callers; Execute adds
 * nothing to the base behaviour.
 */
namespace Game.Battle.Visual {
    using UnityEngine;

    public class AbilityActiveRageEffectVisual : AbilityActiveVisual {
        [SerializeField]
        private float delay = 1f;
        public float Delay { get { return this.delay; } }

        public HeroIcon CasterIcon { get; set; }

        public override void Execute(bool isEnemy) {
            base.Execute(isEnemy);
        }
    }
}
