/*
 * Shows the snake attack effect. Execute places this object via PlaceObjectInSelfUI and turns both
 * snakes to 0 degrees about z for player attacks or 180 degrees for enemy attacks. It then
 * destroys the object after iconEffectLifeTime seconds.
 */
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveSnakeAttackEffectVisual : AbilityActiveVisual
    {
        [SerializeField]
        private GameObject snake1;

        [SerializeField]
        private GameObject snake2;

        [SerializeField]
        private float delay = 1f;

        [SerializeField]
        private float iconEffectLifeTime = 1f;

        public float Delay { get { return delay; } }

        public HeroIcon CasterIcon { get; set; }

        public bool IsPlayerAttack { get; set; }

        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);
            PlaceObjectInSelfUI(gameObject);
            Vector3 rotation = Vector3.forward * (IsPlayerAttack ? 0 : 180);
            snake1.transform.eulerAngles = rotation;
            snake2.transform.eulerAngles = rotation;
            Destroy(gameObject, iconEffectLifeTime);
        }
    }
}
