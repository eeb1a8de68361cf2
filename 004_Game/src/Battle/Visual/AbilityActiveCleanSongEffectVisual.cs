/*
 * Shows a UI effect. Execute places this object and its center effect in the UI and sets the
 * center effect's anchored position to the top or bottom point according to OnTop. It then
 * schedules both objects for destruction after their own lifetimes. Delay and CasterIcon are only
 * exposed for callers.
 */
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveCleanSongEffectVisual : AbilityActiveVisual
    {
        [SerializeField]
        private GameObject centerEffect;
        [SerializeField]
        private float delay = 1.0f;
        [SerializeField]
        private float iconEffectLifeTime = 1.0f;
        [SerializeField]
        private Vector3 centerEffectTopPoint = Vector3.zero;
        [SerializeField]
        private Vector3 centerEffectBottomPoint = Vector3.zero;
        [SerializeField]
        private float centerEffectLifeTime = 2.0f;

        public float Delay{ get{return delay;}}
        public HeroIcon CasterIcon{ get; set;}
        public bool OnTop{ get; set;}

        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);

            PlaceObjectInSelfUI(this.gameObject, true);

            PlaceObjectInSelfUI(centerEffect, true);
            centerEffect.GetComponent<RectTransform>().anchoredPosition3D = OnTop?centerEffectTopPoint:centerEffectBottomPoint;

            Destroy(this.gameObject, iconEffectLifeTime);
            Destroy(centerEffect, centerEffectLifeTime);
        }
    }
}
