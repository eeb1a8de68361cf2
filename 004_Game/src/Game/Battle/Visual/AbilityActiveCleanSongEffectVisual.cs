/*
 * Builds a UI effect that removes itself. Execute moves this object and centerEffect into the UI
 * layer, places centerEffect at the top or bottom anchored position depending on OnTop, and
 * schedules each object to be destroyed after its own lifetime.
 */
namespace Game.Battle.Visual
{
    using UnityEngine;

    public class AbilityActiveCleanSongEffectVisual : AbilityActiveVisual
    {
        [SerializeField]
        private GameObject                            centerEffect;
        [SerializeField]
        private float                                 delay                     = 1f;
        [SerializeField]
        private float                                 iconEffectLifeTime        = 1f;
        [SerializeField]
        private Vector3                               centerEffectTopPoint      = Vector3.zero;
        [SerializeField]
        private Vector3                               centerEffectBottomPoint   = Vector3.zero;
        [SerializeField]
        private float                                 centerEffectLifeTime      = 2f;

        public float Delay
        {
            get { return this.delay; }
        }

        public HeroIcon CasterIcon { get; set; }
        public bool OnTop { get; set; }

        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);
            PlaceObjectInSelfUI(this.gameObject);
            PlaceObjectInSelfUI(this.centerEffect);
            // centerEffect must have a RectTransform, and its anchored position is set after
            // PlaceObjectInSelfUI has placed it.
            var rt = this.centerEffect.GetComponent<RectTransform>();
            rt.anchoredPosition3D = this.OnTop ? this.centerEffectTopPoint : this.centerEffectBottomPoint;

            // Both lifetimes count from Execute; with the defaults this object is destroyed after
            // 1 s and centerEffect after 2 s.
            Destroy(this.gameObject, this.iconEffectLifeTime);
            Destroy(this.centerEffect, this.centerEffectLifeTime);
        }
    }
}
