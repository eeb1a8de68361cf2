/*
 * Holds a configurable Delay for callers and a CasterIcon slot. Execute adds nothing to the base
 * behaviour.
 */
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveFearEffectVisual : AbilityActiveVisual
    {
        [SerializeField]
        private float delay = 1.0f;

        public float Delay{ get{return delay;}}
        public HeroIcon CasterIcon{ get; set;}

        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);
        }
    }
}
