/*
 * Flies one arrow from StartPoint to EndPoint by moving this component's own transform along the
 * inherited path. The arrow is created as a child when flight starts, so the whole transform is
 * positioned and rotated. On landing it spawns a damage effect at the target and deactivates after
 * flyEndDelay. ShotDelay exposes the per-shot spacing to other code.
 */
using System.Collections;
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityActiveMultiShotVisual : AbilityActiveP2PVisual
    {
        [SerializeField]
        private GameObject arrowPrefab;

        [SerializeField]
        private GameObject damagePrefab;

        [SerializeField]
        private float offset = 0;


        [SerializeField]
        private float shotDelay = 0.1f;

        [SerializeField]
        private float damageLifeTime = 1;
        
        [SerializeField]
        private float flyEndDelay = 0.2f;

        private GameObject arrow;


        private GameObject damage;

        private Vector3 damagePoint = Vector3.zero;

        public float ShotDelay { get { return shotDelay; } }

        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);

            Vector3 temp;

            // Both points are moved 10 lower in z before any other change.
            temp = StartPoint;
            temp.z -= 10;
            StartPoint = temp;

            temp = EndPoint;
            temp.z -= 10;
            EndPoint = temp;

            // Damage keeps the real target; only the arrow's end is pulled back.
            damagePoint = EndPoint;

            // The pull-back is in x and y only. For start (0, 0), end (0, 10) and offset 2, the
            // arrow stops at (0, 8).
            Vector2 peakOffset =  (EndPoint - StartPoint).normalized * offset;
            EndPoint = EndPoint - (Vector3)peakOffset;
        }

        protected override void Prepare()
        {
            base.Prepare();
        }

        private void CreateDamage()
        {
            damage = Instantiate(damagePrefab);
            // The damage effect is parented beside this visual rather than under it, and its world
            // position is set after parenting.
            damage.transform.SetParent(transform.parent, false);

            damage.transform.position = damagePoint;

            Destroy(damage, damageLifeTime);
        }

        protected override void FlyStart()
        {
            base.FlyStart();

            arrow = Instantiate(arrowPrefab, Vector3.zero, Quaternion.identity);
            arrow.transform.SetParent(transform, false);
            transform.position = StartPoint;
            // Turns the transform along the path, with a quarter-turn offset passed to the helper.
            transform.rotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, -Mathf.PI / 2);
        }

        protected override void Fly(Vector3 position)
        {
            base.Fly(position);

            transform.position = position;

        }

        /// <summary>
        /// This override does not call the base, so OnFlyEnd listeners are not invoked on a normal
        /// landing.
        /// </summary>
        protected override void FlyEnd()
        {
            CreateDamage();
            Coroutiner.StartCoroutine(FlyEndPostActions());
        }

        private IEnumerator FlyEndPostActions()
        {
            // If a later shot or a cancel has replaced or cleared arrow during the wait, this run
            // stops without destroying anything or deactivating.
            var shot = arrow;
            yield return new WaitForSeconds(flyEndDelay);
            if (arrow != shot)
                yield break;

            Destroy(arrow);

            arrow = null;

            OnDeactivate();
        }

        protected override void OnEffectCancel()
        {
            // The base cancel deactivates first. The arrow then moves to its end, leaves damage
            // and is removed at once.
            base.OnEffectCancel();
            Fly(EndPoint);
            CreateDamage();
            if (arrow != null)
                Destroy(arrow);
            arrow = null;
        }
    }
}
