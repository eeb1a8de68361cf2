/*
 * Shows the snake attack as a UI effect: Execute places this object into the UI, turns both snake
 * objects about z to 0 degrees for a player attack or 180 degrees otherwise, and destroys the
 * object after iconEffectLifeTime.
 */
namespace Game.Battle.Visual {
	using UnityEngine;

    public class AbilityActiveSnakeAttackEffectVisual : AbilityActiveVisual {
        [SerializeField]
        private GameObject snake1;
        [SerializeField]
        private GameObject snake2;
        [SerializeField]
        private float delay = 1f;
        public float Delay { get { return this.delay; } }
        [SerializeField]
        private float iconEffectLifeTime = 1f;
        public HeroIcon CasterIcon { get; set; }
        public bool IsPlayerAttack { get; set; }

        public override void Execute(bool isEnemy) {
            base.Execute(isEnemy);
            this.PlaceObjectInSelfUI(this.gameObject, true);
            Vector3 angle = Vector3.forward * (this.IsPlayerAttack ? 0f : 180f);
            this.snake1.transform.eulerAngles = angle;
            this.snake2.transform.eulerAngles = angle;
            Destroy(this.gameObject, this.iconEffectLifeTime);
        }
    }
}
