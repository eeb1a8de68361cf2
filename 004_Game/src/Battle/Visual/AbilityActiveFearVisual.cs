/*
 * Flies a skull from start to end. Execute pulls both ends 10 units toward negative z, FlyStart
 * spawns the skull under this object aimed at the target, and Fly moves it. FlyEnd runs the base
 * step, spawns the hit effect at the end point as a sibling of this object and deactivates. This
 * class gives that hit effect no destroy timer. A cancel jumps to the end point and runs the same
 * arrival step.
 */
using UnityEngine;

namespace Battle.Visual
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

        public float ShotDelay{ get{ return shotDelay;}}

        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);

            Vector3 startPoint = StartPoint;
            startPoint.z -= 10.0f;
            StartPoint = startPoint;

            Vector3 endPoint = EndPoint;
            endPoint.z -= 10.0f;
            EndPoint = endPoint;
        }

        private void CreateDamage()
        {
            damage = (GameObject)Instantiate(damagePrefab);
            damage.transform.SetParent(this.transform.parent, false);
            damage.transform.position = EndPoint;
        }

        protected override void FlyStart()
        {
            base.FlyStart();

            skull = (GameObject)Instantiate(skullPrefab, StartPoint, Quaternion.identity);
            skull.transform.SetParent(this.transform, false);
            skullTransform = skull.transform;
            skullTransform.position = StartPoint;
            // Aims the skull along the flight direction, turned by an extra quarter turn (PI/2).
            skullTransform.rotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, Mathf.PI/2.0f);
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
