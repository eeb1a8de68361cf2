/*
 * Plays a one-shot effect that destroys its own object lifeTime seconds after Execute. Delay is
 * only read by callers.
 */
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveDaggersFanEffectVisual : AbilityActiveVisual
    {
        [SerializeField]
        private float delay = 1.0f;
        [SerializeField]
        private float lifeTime = 1.0f;

        public float Delay{ get{return delay;}}

        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);

            Destroy(this.gameObject, lifeTime);
        }
    }
}
