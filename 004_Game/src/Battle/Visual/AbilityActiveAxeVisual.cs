/*
 * Drives a thrown-axe projectile. Execute pulls both flight points 10 units toward negative z,
 * saves the unshifted target as the hit spot, then turns this object and nudges the flight end by
 * the configured offsets. The axe is a child of this object, so moving or rotating this transform
 * carries the axe with it. On arrival the hit effect appears, and after flyEndDelay the axe is
 * removed and the visual deactivates.
 */
using UnityEngine;
using System.Collections;

namespace Battle.Visual
{
    public class AbilityActiveAxeVisual : AbilityActiveP2PVisual
    {
        [SerializeField]
        private GameObject axePrefab;
        [SerializeField]
        private GameObject damagePrefab;
        private GameObject axe;
        private GameObject damage;
        [SerializeField]
        private float shotDelay = 0.1f;
        [SerializeField]
        private float damageLifeTime = 1.0f;
        [SerializeField]
        private float flyEndDelay = 0.2f;
        [SerializeField]
        private float targetYOffset = 1.0f;
        [SerializeField]
        private float targetXOffset = 1.0f;
        private Vector3 damagePoint = Vector3.zero;

        public float ShotDelay{ get{ return shotDelay;}}
        public bool IsPlayerAttack{ get; set; }

        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);

            Vector3 startPoint = StartPoint;
            startPoint.z -= 10.0f;
            StartPoint = startPoint;

            Vector3 endPoint = EndPoint;
            endPoint.z -= 10.0f;
            EndPoint = endPoint;

            // Captured before SetOffsetsAndRotations shifts EndPoint, so the hit effect lands on
            // the target itself while the axe stops beside it.
            damagePoint = EndPoint;

            SetOffsetsAndRotations();
        }

        protected override void Prepare()
        {
            base.Prepare();
        }

        private void CreateDamage()
        {
            damage = (GameObject)Instantiate(damagePrefab);
            damage.transform.SetParent(this.transform.parent, false);
            damage.transform.position = damagePoint;

            Destroy(damage, damageLifeTime);
        }

        protected override void FlyStart()
        {
            base.FlyStart();

            // The axe is parented without keeping its world position, so it sits at this object's
            // origin.
            axe = (GameObject)Instantiate(axePrefab, Vector3.zero, Quaternion.identity);
            axe.transform.SetParent(this.transform, false);
            this.transform.position = StartPoint;
        }

        protected override void Fly(Vector3 position)
        {
            base.Fly(position);

            this.transform.position = position;
        }

        protected override void FlyEnd()
        {
            Coroutiner.StartCoroutine(FlyEndPostActions());
        }

        private IEnumerator FlyEndPostActions()
        {
            CreateDamage();

            yield return new WaitForSeconds(flyEndDelay);

            Destroy(axe);
            axe = null;

            OnDeactivate();
        }

        protected override void OnEffectCancel()
        {
            base.OnEffectCancel();

            // A cancel jumps the axe to the end point and runs the same end sequence at once.
            Fly(EndPoint);
            FlyEnd();
        }

        private void SetOffsetsAndRotations()
        {
            // With both offsets at 1, a player attack keeps rotation 0 and cos 0 = 1, so EndPoint
            // moves by (-1, -1). An enemy attack turns the object 180 degrees, and cos PI = -1
            // moves EndPoint by (+1, +1).
            float zRotation = IsPlayerAttack?0:180;
            float zRotationRad = IsPlayerAttack?0:Mathf.PI;
            this.transform.eulerAngles = Vector3.forward*zRotation;
            EndPoint += Mathf.Cos(zRotationRad)*targetXOffset*Vector3.left;
            EndPoint += -Mathf.Cos(zRotationRad)*targetYOffset*Vector3.up;
        }
    }
}
