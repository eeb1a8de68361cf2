/*
 * Flies a skull from a caster point to a target and leaves a damage effect where it lands. Execute
 * moves both ends 10 units lower in z. FlyStart creates and aims the skull, and Fly moves it.
 * FlyEnd places the damage and deactivates at once.
 */
using UnityEngine;

namespace Game.Battle.Visual
{
	public class AbilityActiveFearVisual : AbilityActiveP2PVisual
    {
        [SerializeField]
        private GameObject skullPrefab;

        [SerializeField]
        private GameObject damagePrefab;

        private GameObject skull;
        private GameObject damage;
        private Transform skullTransform;

        [SerializeField]
        private float shotDelay = 0.1f;

        public float ShotDelay => shotDelay;

        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);
            var startPoint = StartPoint;
            startPoint.z -= 10;
            StartPoint = startPoint;
            var endPoint = EndPoint;
            endPoint.z -= 10;
            EndPoint = endPoint;            
        }

        private void CreateDamage()
        {
            damage = Object.Instantiate(damagePrefab);
            damage.transform.SetParent(transform.parent, false);
            // The damage goes under this visual's parent, not under this visual, at the lowered
            // end point.
            damage.transform.position = EndPoint;
        }

        protected override void FlyStart()
        {
            base.FlyStart();
            skull = Object.Instantiate(skullPrefab, StartPoint, Quaternion.identity);
            skull.transform.SetParent(transform, false);
            skullTransform = skull.transform;
            skullTransform.position = StartPoint;
            // Aimed along the flight with a +90 degree offset added to the direction angle.
            skullTransform.rotation = Quaternion2DHelper.RotationWithDirection((EndPoint - StartPoint), 90f * Mathf.Deg2Rad);
        }

        protected override void Fly(Vector3 position)
        {
            base.Fly(position);
            skullTransform.position = position;
        }

        protected override void FlyEnd()
        {
            base.FlyEnd();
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
