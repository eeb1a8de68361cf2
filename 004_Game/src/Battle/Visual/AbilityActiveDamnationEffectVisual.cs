/*
 * Shows a UI effect. Execute places this object and its center effect in the UI, putting the
 * center effect at the bottom point for enemy attacks or the top point for player attacks. It then
 * schedules both objects for destruction after their lifetimes. Delay and CasterIcon are only
 * exposed for callers.
 */
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveDamnationEffectVisual : AbilityActiveVisual
    {
        [SerializeField]
        private GameObject centerEffect;
        [SerializeField]
        private float delay = 1.0f;
        [SerializeField]
        private float iconEffectLifeTime = 1.0f;
        [SerializeField]
        private Vector3 bottomCenterEffectPoint = Vector3.zero;
        [SerializeField]
        private Vector3 topCenterEffectPoint = Vector3.zero;
        [SerializeField]
        private float centerEffectLifeTime = 2.0f;

        public float Delay{ get{return delay;}}
        public HeroIcon CasterIcon{ get; set;}
        public bool IsPlayerAttack{ get; set;}

        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);

            PlaceObjectInSelfUI(this.gameObject, true);

            PlaceObjectInSelfUI(centerEffect, true);
            if(!IsPlayerAttack)
            {
                centerEffect.GetComponent<RectTransform>().anchoredPosition3D = bottomCenterEffectPoint;
            }
            else
            {
                centerEffect.GetComponent<RectTransform>().anchoredPosition3D = topCenterEffectPoint;
                // 57.29578 times PI is about 180, so the player-side effect is turned half a turn.
                centerEffect.GetComponent<RectTransform>().eulerAngles = Vector3.forward * 57.29578f * Mathf.PI;
            }
            

            Destroy(this.gameObject, iconEffectLifeTime);
            Destroy(centerEffect, centerEffectLifeTime);
        }
    }
}
