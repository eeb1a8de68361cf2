/*
 * Places this object through PlaceObjectInSelfUI when executed and destroys it after
 * iconEffectLifeTime seconds, while Delay exposes the configured delay to other code.
 */
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityActiveMultiShotEffectVisual : AbilityActiveVisual
    {
        [SerializeField]
        private float delay = 1;

        [SerializeField]
        private float iconEffectLifeTime = 1;
        
        public float Delay { get { return delay; } }
        
        public HeroIcon CasterIcon { get; set; }

        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);
           
            PlaceObjectInSelfUI(gameObject, true);
            
            Object.Destroy(gameObject, iconEffectLifeTime);
        }
    }
}
