/*
 * Ability visual that runs the base activation when executed, moves its own object into the battle
 * canvas UI container while keeping its world position, and destroys itself after
 * iconEffectLifeTime seconds.
 */
using DG.Tweening;
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveAxeEffectVisual: AbilityActiveVisual
    {
        [SerializeField]
        private float delay = 1.0F;
        [SerializeField]
        private float iconEffectLifeTime = 1f;

        public float Delay { get { return this.delay; } }
        public HeroIcon CasterIcon { get; set; }

        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);
            PlaceObjectInSelfUI(gameObject, true);
            Destroy(gameObject, this.iconEffectLifeTime);
        }
    }
}
