/*
 * Holds the rage effect's settings, an editor-set Delay and the CasterIcon it is shown for, and
 * leaves execution to the base class.
 */
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveRageEffectVisual : AbilityActiveVisual
    {
        [SerializeField]
        private float delay = 1f;

        public float Delay { get { return delay; } }

        public HeroIcon CasterIcon { get; set; }

        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);
        }
    }
}
