/*
 * An icon effect that moves itself under the battle UI canvas when executed and destroys its own
 * GameObject after iconEffectLifeTime seconds.
 */
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityActiveAxeEffectVisual : AbilityActiveVisual
    {
        [SerializeField] 
        private float delay = 1.0f;

        [SerializeField]
        private float iconEffectLifeTime = 1.0f;

        public float Delay
        {
            get { return delay; }
        }

        public HeroIcon CasterIcon { get; set; }

        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);
            PlaceObjectInSelfUI(gameObject);
            Destroy(this.gameObject, iconEffectLifeTime);
        }
    }
}
