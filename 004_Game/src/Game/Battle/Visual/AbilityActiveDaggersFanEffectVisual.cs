/*
 * Runs an effect that destroys its own GameObject lifeTime seconds after Execute, and exposes the
 * configured delay through Delay.
 */
namespace Game.Battle.Visual
{
    using UnityEngine;

    public class AbilityActiveDaggersFanEffectVisual : AbilityActiveVisual
    {
        [SerializeField]
        private float delay      = 1f;
        [SerializeField]
        private float lifeTime   = 1f;

        public float Delay
        {
            get { return this.delay; }
        }

        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);
            Destroy(this.gameObject, this.lifeTime);
        }
    }
}
