/*
 * Flies an effect along the inherited path. On arrival it spawns a hit effect at DamagePoint as a
 * sibling of this object, destroys that effect after damageLifeTime and deactivates at once. A
 * cancel jumps to the end point and runs the same arrival step.
 */
using UnityEngine;

namespace Battle.Visual
{
    class AbilityActiveDamnationVisual : AbilityActiveP2PVisual
    {
        [SerializeField]
        private GameObject damagePrefab;
        private GameObject damage;
        [SerializeField]
        private float damageLifeTime = 1.0f;

        public Vector3 DamagePoint{ get; set; }

        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);

            // DamagePoint must be set before Execute. It is pulled 10 units toward negative z on
            // each call.
            Vector3 damagePoint = DamagePoint;
            damagePoint.z -= 10.0f;
            DamagePoint = damagePoint;
        }

        protected override void Prepare()
        {
            base.Prepare();
        }

        private void CreateDamage()
        {
            damage = (GameObject)Instantiate(damagePrefab);
            damage.transform.SetParent(this.transform.parent, false);
            damage.transform.position = DamagePoint;

            Destroy(damage, damageLifeTime);
        }

        protected override void FlyEnd()
        {
			CreateDamage();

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
