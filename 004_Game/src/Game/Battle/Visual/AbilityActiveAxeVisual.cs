/*
 * Flies an axe from the caster to an offset target. Execute lowers both points in z and applies
 * offsets that depend on direction. FlyStart spawns the axe as a child of this object, and Fly
 * moves this object so the axe follows. FlyEnd skips the base call: it spawns the damage effect at
 * the original target and, after flyEndDelay, removes the axe and raises deactivation.
 */
using UnityEngine;
using System.Collections;

namespace Game.Battle.Visual
{
    public class AbilityActiveAxeVisual : AbilityActiveP2PVisual
    {
        #region Prefabs for ability

        [SerializeField]
        GameObject axePrefab;

        [SerializeField]
        GameObject damagePrefab;
        #endregion

        #region GameObjects used for animation

        private GameObject axe;

        private GameObject damage;
        #endregion

        #region Delays for animation and ability

        [SerializeField]
        private float shotDelay = 0.1f;

        public float ShotDelay
        {
            get { return shotDelay; }
        }

        [SerializeField]
        private float flyEndDelay = 0.2f;

        [SerializeField]
        private float damageLifeTime = 1.0f;
        #endregion

        [SerializeField]
        private float targetYOffset = 1f;

        [SerializeField]
        private float targetXOffset = 1f;

        public bool IsPlayerAttack { get; set; }

        private Vector3 damagePoint = Vector3.zero;

        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);

            Vector3 start = StartPoint;
            // Both points move 10 units down the z axis before the damage point is taken.
            start.z -= 10f;
            StartPoint = start;

            start = EndPoint;
            start.z -= 10f;
            EndPoint = start;

            // Captured before SetOffsetsAndRotations shifts EndPoint, so the damage lands on the
            // target itself while the axe stops at the offset point.
            damagePoint = EndPoint;

            SetOffsetsAndRotations();
        }

        protected override void Prepare()
        {
            base.Prepare();
        }

        /// <summary>
        /// Creates the damage at the end and set the lifetime.
        /// </summary>
        private void CreateDamage()
        {
            this.damage = Instantiate(this.damagePrefab);
            // Parented to this object's parent rather than to this object, so it neither follows
            // the axe nor takes on its 180° turn, and its lifetime is damageLifeTime no matter
            // when the axe is removed.
            this.damage.transform.SetParent(this.transform.parent, false);
            this.damage.transform.position = this.damagePoint;

            Destroy(this.damage, damageLifeTime);
        }

        protected override void FlyStart()
        {
            base.FlyStart();

            // The axe sits at local zero under this object, so moving this transform moves the
            // axe.
            axe = Instantiate(axePrefab, Vector3.zero, Quaternion.identity);
            axe.transform.SetParent(this.transform, false);
            this.transform.position = this.StartPoint;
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
            // The damage effect is created as soon as the flight ends; the axe stays for
            // flyEndDelay seconds before it is destroyed and deactivation is raised.
            CreateDamage();
            yield return new WaitForSeconds(flyEndDelay);
            Destroy(axe);
            axe = null;
            OnDeactivate();
        }

        protected override void OnEffectCancel()
        {
            base.OnEffectCancel();
            Fly(EndPoint);
            FlyEnd();
        }

        private void SetOffsetsAndRotations()
        {
            // Player attacks keep rotation 0 and cos(0)=1, so EndPoint moves targetXOffset left
            // and targetYOffset down; enemy attacks rotate 180° and cos(π)=-1 flips both, e.g.
            // offsets of 1 move the end by (-1,-1) for the player and (+1,+1) for the enemy.
            var playerDirection = IsPlayerAttack ? 0f : 180f;

            var enemyAngle = IsPlayerAttack ? 0.0f : Mathf.PI;
            this.transform.eulerAngles = Vector3.forward * playerDirection;
            this.EndPoint += Mathf.Cos(enemyAngle) * targetXOffset * Vector3.left;
            this.EndPoint += -Mathf.Cos(enemyAngle) * targetYOffset * Vector3.up;
        }
    }
}
