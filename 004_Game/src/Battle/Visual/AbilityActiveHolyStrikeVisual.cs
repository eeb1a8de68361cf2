/*
 * Moves this object itself as a projectile from StartPoint to a fixed target chosen by attack
 * side, then spawns a short-lived damage effect after a delay. Execute sets both ends of the path
 * and the facing. FlyStart activates and plays every child particle system, and Fly moves the
 * transform. FlyEnd hands the damage and OnDeactivate to a coroutine.
 */
using System.Collections;
using System.Linq;
using Match3;
using Match3.Visual;
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveHolyStrikeVisual : AbilityActiveP2PVisual
    {
        [SerializeField] private GameObject damagePrefab = null;
        
        /// <summary>
        /// Positions assigned directly as world coordinates: the bottom pair is used for player
        /// attacks and the top pair otherwise.
        /// </summary>
        [SerializeField] private Vector3 bottomTargetPoint = Vector3.zero;
        [SerializeField] private Vector3 bottomDamagePoint = Vector3.zero;
        [SerializeField] private Vector3 topTargetPoint = Vector3.zero;
        [SerializeField] private Vector3 topDamagePoint = Vector3.zero;

        [SerializeField] private float damageDelay = 2f;
        [SerializeField] private float damageLifeTime = 1f;
        [SerializeField] private float afterDamageDestroyDelay = 2f;
        
        public bool IsPlayerAttack { get; set; }

        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);

            var tmpPosition = StartPoint;
            // Both ends of the path are moved 10 units back on z; the damage points are used
            // without this shift.
            tmpPosition.z = tmpPosition.z - 10;
            StartPoint = tmpPosition;

            tmpPosition = !IsPlayerAttack ? topTargetPoint : bottomTargetPoint;
            tmpPosition.z = tmpPosition.z - 10;
            EndPoint = tmpPosition;

            transform.position = StartPoint;
            // Enemy attacks are turned 180 degrees around z to face the other way.
            transform.eulerAngles = !IsPlayerAttack ? Vector3.forward * 180 : Vector3.zero;
        }

        protected override void Prepare()
        {
            base.Prepare();
        }

        protected override void FlyStart()
        {
            base.FlyStart();
            PlaceObjectInSelf(transform);
            // Includes inactive children, which are switched on before playing; Play(true) also
            // plays each system's own children.
            var particleSystems = transform.GetComponentsInChildren<ParticleSystem>(true).ToList();
            foreach (var ps in particleSystems)
            {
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
            // base.FlyEnd is not called here; the coroutine handles the rest of the sequence.
            StartCoroutine(FlyEndPostActions());
        }
        
        protected override void OnEffectCancel()
        {
            base.OnEffectCancel();
            Fly(EndPoint);
            FlyEnd();
        }

        private IEnumerator FlyEndPostActions()
        {
            // Timeline with the defaults: damage spawns 2 s after the flight ends and is destroyed
            // at 3 s, and OnDeactivate runs at 4 s; WaitForSeconds uses scaled time.
            yield return new WaitForSeconds(damageDelay);
            PlayDamage();
            yield return new WaitForSeconds(afterDamageDestroyDelay);
            OnDeactivate();
        }

        private void PlayDamage()
        {
            var damage = Instantiate(damagePrefab);
            PlaceObjectInSelf(damage);
            
            // Player attacks hit at the bottom point facing up; others hit at the top point,
            // turned 180 degrees.
            if (IsPlayerAttack)
            {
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
