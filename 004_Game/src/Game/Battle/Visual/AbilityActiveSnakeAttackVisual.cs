/*
 * Animates a projectile along the point-to-point flight that the base class drives. FlyStart
 * spawns the arrow object under this transform, aims this transform at EndPoint and briefly fires
 * one particle system. Fly then moves this transform so the arrow follows it. FlyEnd waits
 * flyEndDelay, detaches the auto-destroying particle children, destroys the arrow, spawns a timed
 * damage object at EndPoint and calls OnDeactivate. The arrow field carries state from FlyStart to
 * that delayed end step.
 */
using System.Collections;
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityActiveSnakeAttackVisual : AbilityActiveP2PVisual
    {
        [SerializeField]
        private GameObject arrowPrefab;

        [SerializeField]
        private GameObject damagePrefab;

        [SerializeField]
        private float shotDelay = 0.1f;

        [SerializeField]
        private float damageLifeTime = 1f;

        [SerializeField]
        private float flyEndDelay = 0.2f;

        private GameObject arrow;
        private GameObject damage;

        public float ShotDelay
        {
            get => shotDelay;
        }

        /// <summary>
        /// Runs base.Execute first and then rewrites StartPoint and EndPoint, so the z shift of -10
        /// lands on whatever points the base call left. For example, a start at z 0 becomes z -10.
        /// </summary>
        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);
            Vector3 start = StartPoint;
            start.z -= 10;
            StartPoint = start;
            Vector3 end = EndPoint;
            end.z -= 10;
            EndPoint = end;
        }

        protected override void Prepare()
        {
            base.Prepare();
        }

        /// <summary>
        /// Parents the damage object to this object's parent rather than to this object, then sets
        /// its world position to EndPoint. Destroy with damageLifeTime removes it after that many
        /// seconds, 1 by default.
        /// </summary>
        private void CreateDamage()
        {
            damage = Instantiate(damagePrefab);
            damage.transform.SetParent(transform.parent, false);
            damage.transform.position = EndPoint;
            Destroy(damage, damageLifeTime);
        }

        protected override void FlyStart()
        {
            base.FlyStart();
            arrow = Instantiate(arrowPrefab, Vector3.zero, Quaternion.identity);
            arrow.transform.SetParent(transform, false);
            
            transform.position = StartPoint;
            
            transform.rotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, -Mathf.PI / 2);
            // Takes the first ParticleSystem among the arrow's children, including inactive ones
            // (the true argument), then activates it and plays it with its children.
            // RemoveParticles clears it again at the end of the frame, on the Coroutiner host.
            var chainParticleSystem = arrow.GetComponentsInChildren<ParticleSystem>(true)[0];
            chainParticleSystem.gameObject.SetActive(true);
            chainParticleSystem.Play(true);
            Coroutiner.StartCoroutine(RemoveParticles(chainParticleSystem));
        }

        private IEnumerator RemoveParticles(ParticleSystem ps)
        {
            yield return new WaitForEndOfFrame();
            ps.Clear(true);
        }

        protected override void Fly(Vector3 position)
        {
            base.Fly(position);
            transform.position = position;
        }

        protected override void FlyEnd()
        {
            Coroutiner.StartCoroutine(FlyEndPostActions());
        }

        private IEnumerator FlyEndPostActions()
        {
            yield return new WaitForSeconds(flyEndDelay);

            // Children carrying ParticleSystemAutoDestroy are stopped, set not to loop and handed
            // to PlaceObjectInSelf before Destroy(arrow), because Unity's Destroy also removes any
            // children still under the arrow. A missing arrow gives an empty array, so the loop
            // does nothing.
            var dontDestroy = arrow != null ? arrow.GetComponentsInChildren<ParticleSystemAutoDestroy>() : new ParticleSystemAutoDestroy[0];

            foreach (var particle in dontDestroy)
            {
                var ps = particle.GetComponent<ParticleSystem>();
                if (ps != null)
                {
                    ps.Stop();
                    ps.loop = false;
                }

                PlaceObjectInSelf(particle, true);
            }

            if (arrow != null)
                Destroy(arrow);
            arrow = null;

            CreateDamage();
            
            OnDeactivate();
        }
        
        /// <summary>
        /// Cancelling jumps straight to EndPoint and runs the end sequence, so the damage object
        /// still appears and OnDeactivate is still reached after flyEndDelay.
        /// </summary>
        protected override void OnEffectCancel()
        {
            base.OnEffectCancel();
            Fly(EndPoint);
            FlyEnd();
        }
    }
}
