/*
 * Runs the base Execute, moves this object into the UI through PlaceObjectInSelfUI, and schedules
 * its own destruction after lifeTime seconds. Delay exposes the serialized delay read-only.
 */
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveVolleyOfArrowsEffectVisual : AbilityActiveVisual
    {
        [SerializeField]
        private float delay = 1.0f;

        [SerializeField]
        private float lifeTime = 1.0f;

        public float Delay { get { return delay; } }
        public HeroIcon CasterIcon { get; set; }

        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);
            PlaceObjectInSelfUI(gameObject, true);
            Destroy(gameObject, lifeTime);
        }
    }
}
