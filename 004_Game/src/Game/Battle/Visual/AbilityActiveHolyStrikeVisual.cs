/*
 * Moves this effect's own object as the projectile toward a fixed, side-dependent point rather
 * than the incoming target, then plays a damage effect after landing. Execute sets both points and
 * the facing. FlyStart switches on and plays each child particle system, and Fly moves the object
 * on each step. FlyEnd starts a timed sequence that spawns the damage effect and later calls
 * OnDeactivate.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityActiveHolyStrikeVisual : AbilityActiveP2PVisual
    {
        [SerializeField]
        GameObject damagePrefab;
        [SerializeField]
        Vector3 bottomTargetPoint = Vector3.zero;
        [SerializeField]
        Vector3 bottomDamagePoint = Vector3.zero;
        [SerializeField]
        Vector3 topTargetPoint = Vector3.zero;
        [SerializeField]
        Vector3 topDamagePoint = Vector3.zero;
        [SerializeField]
        float damageDelay = 2f;
        [SerializeField]
        float damageLifeTime = 1f;
        [SerializeField]
        float afterDamageDestroyDelay = 2f;

        public bool IsPlayerAttack { get; set; }

        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);

            Vector3 newPos = StartPoint;
            // Start and end are both moved 10 units lower on z, and the end comes from the
            // serialized point for the attacking side. A bottomTargetPoint of (0, -3, 0) gives an
            // EndPoint of (0, -3, -10).
            newPos.z -= 10;
            StartPoint = newPos;
            newPos = IsPlayerAttack ? bottomTargetPoint : topTargetPoint;
            newPos.z -= 10;
            EndPoint = newPos;

            transform.position = StartPoint;
            // Enemy strikes are turned 180 degrees.
            transform.eulerAngles = IsPlayerAttack ? Vector3.zero : Vector3.forward * 180;
        }

        protected override void Prepare()
        {
            base.Prepare();
        }

        protected override void FlyStart()
        {
            base.FlyStart();

            PlaceObjectInSelf(transform, true);

            List<ParticleSystem> psArray = transform.GetComponentsInChildren<ParticleSystem>(true).ToList();
            foreach (ParticleSystem ps in psArray)
            {
                // Children are activated first, including ones inactive in the prefab, and then
                // played together with their own children.
                ps.gameObject.SetActive(true);
                ps.Play(true);
            }
        }

        protected override void Fly(Vector3 position)
        {
            base.Fly(position);

            transform.position = position;
        }

        protected override void FlyEnd()
        {
            // With the defaults, the damage appears 2 seconds after landing and vanishes 1 second
            // later, and OnDeactivate runs 4 seconds after landing, all in scaled time.
            StartCoroutine(FlyEndPostActions());
        }

        protected override void OnEffectCancel()
        {
            base.OnEffectCancel();
            // A cancel still goes through the whole post-landing sequence, so deactivation comes
            // after both delays.
            Fly(EndPoint);
            FlyEnd();
        }

        IEnumerator FlyEndPostActions()
        {
            yield return new WaitForSeconds(damageDelay);
            PlayDamage();
            yield return new WaitForSeconds(afterDamageDestroyDelay);
            OnDeactivate();
        }

        void PlayDamage()
        {
            GameObject damage = Instantiate(damagePrefab);
            PlaceObjectInSelf(damage, true);
            if (IsPlayerAttack)
            {
                // The damage uses the fixed point and facing for the side, matching Execute.
                damage.transform.position = bottomDamagePoint;
                damage.transform.eulerAngles = Vector3.zero;
            }
            else
            {
                damage.transform.position = topDamagePoint;
                damage.transform.eulerAngles = Vector3.forward * 180;
            }

            Destroy(damage, damageLifeTime);
        }

    }
}
