/*
 * Runs a point-to-point flight and, on landing, spawns a timed damage effect at DamagePoint, which
 * callers set before Execute.
 */
using UnityEngine;

namespace Game.Battle.Visual
{
	internal class AbilityActiveDamnationVisual : AbilityActiveP2PVisual
    {
        [SerializeField]
        private GameObject damagePrefab;

        private GameObject damage;

        [SerializeField]
        private float damageLifeTime = 1;

		public Vector3 DamagePoint { get; set; }

		public override void Execute(bool isEnemy)
		{
			base.Execute(isEnemy);

			// Each Execute lowers DamagePoint's z by 10, so two calls lower it by 20.
			var damagePoint = DamagePoint;
			damagePoint.z -= 10;
			DamagePoint = damagePoint;
		}

		protected override void Prepare()
        {
            base.Prepare();
        }

        private void CreateDamage()
        {
            damage = Object.Instantiate(damagePrefab);
            // Parented to this visual's parent rather than to it, and its world position is set
            // right after.
            damage.transform.SetParent(transform.parent, false);
            damage.transform.position = DamagePoint;
            Object.Destroy(damage, damageLifeTime);
        }

        protected override void FlyEnd()
        {
            // Deactivation follows at once, while the damage object runs on its own Destroy timer.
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
