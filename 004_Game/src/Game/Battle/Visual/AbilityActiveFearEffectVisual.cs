/*
 * Holds a configurable Delay and a caster icon for other code to read. Execute adds nothing beyond
 * the base class.
 */
using UnityEngine;

namespace Game.Battle.Visual
{
	public class AbilityActiveFearEffectVisual : AbilityActiveVisual
    {
        [SerializeField]
        private float delay = 1f;

		public float Delay => delay;
		public HeroIcon CasterIcon { get; set; }

		public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);            
        }
    }
}
