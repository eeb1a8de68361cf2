/*
 * Flies from StartPoint to EndPoint and, on arrival, spawns a damage object at DamagePoint that
 * removes itself after damageLifeTime. Execute first moves DamagePoint 10 units lower on z.
 */
namespace Game.Battle.Visual
{
    using UnityEngine;

    internal class AbilityActiveCleanSongVisual : AbilityActiveP2PVisual
    {
        [SerializeField]
        private GameObject                            damagePrefab;
        [SerializeField]
        private float                                 damageLifeTime      = 1f;

        public Vector3 DamagePoint { get; set; }

        private GameObject damage;

        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);
            var sp = this.DamagePoint;
            // DamagePoint must be set before Execute, because the shift applies to the value held
            // at that moment; each further call to Execute moves it again.
            sp.z -= 10;
            this.DamagePoint = sp;
        }
        protected override void Prepare()
        {
            base.Prepare();
        }

        private void CreateDamage()
        {
            this.damage = Instantiate(this.damagePrefab);
            // Parented next to this visual with worldPositionStays false, after which its world
            // position is set directly.
            this.damage.transform.SetParent(transform.parent, false);
            this.damage.transform.position = this.DamagePoint;

            Destroy(damage, this.damageLifeTime);
        }

        protected override void FlyEnd()
        {
            // Skips the base FlyEnd and instead spawns the damage and deactivates directly.
            this.CreateDamage();
            OnDeactivate();
        }

        protected override void OnEffectCancel()
        {
            base.OnEffectCancel();
            Fly(EndPoint);
            FlyEnd();
        }
    }
}
