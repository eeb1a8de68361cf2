/*
 * Animates one arrow of a volley. Execute moves the start, end and damage points 10 units toward
 * negative z. FlyStart spawns the arrow under this transform and turns the transform along the
 * flight, and Fly moves the whole transform. FlyEnd hands off to a coroutine on Coroutiner, which
 * spawns the damage effect, waits flyEndDelay, releases the auto-destroying particle systems,
 * destroys the arrow and deactivates.
 */
using UnityEngine;
using System.Collections;

namespace Battle.Visual
{
    public class AbilityActiveVolleyOfArrowsVisual : AbilityActiveP2PVisual
    {
        [SerializeField]
        private GameObject arrowPrefab;

        [SerializeField]
        private GameObject damagePrefab;

        private GameObject arrow;
        private GameObject damage;

        [SerializeField]
        private float shotDelay = 0.1f;

        [SerializeField]
        private float damageLifeTime = 1.0f;

        [SerializeField]
        private float flyEndDelay = 0.2f;

        public float ShotDelay { get { return shotDelay; } }

        public Vector3 DamagePoint { get; set; }

        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);

            var v = StartPoint;
            v.z -= 10;
            StartPoint = v;

            v = EndPoint;
            v.z -= 10;
            EndPoint = v;

            v = DamagePoint;
            v.z -= 10;
            DamagePoint = v;
        }

        protected override void Prepare()
        {
            base.Prepare();
        }

        private void CreateDamage()
        {
            damage = (GameObject) Instantiate(damagePrefab, new Vector3(100500, 0), Quaternion.identity);
            damage.gameObject.SetActive(false);
            // The damage is parented to this object's parent, so it stays in place while Fly moves
            // this transform.
            damage.transform.SetParent(transform.parent, false);
            damage.transform.position = DamagePoint;
            damage.gameObject.SetActive(true);

            // Each system is cleared before and after Play, then twice more by RemoveParticles: at
            // the end of the frame and one frame later.
            var particleSystems = damage.GetComponentsInChildren<ParticleSystem>(true);

            foreach (var particleSystem in particleSystems)
            {
                particleSystem.Clear(true);
                particleSystem.gameObject.SetActive(true);
                particleSystem.Play(true);
                particleSystem.Clear(true);
                Coroutiner.StartCoroutine(RemoveParticles(particleSystem));
            }

            // The damage is removed after damageLifeTime, which is 1 s by default.
            Destroy(damage, damageLifeTime);
        }

        protected override void FlyStart()
        {
            base.FlyStart();
            arrow = (GameObject) Instantiate(arrowPrefab, Vector3.zero, Quaternion.identity);
            arrow.gameObject.SetActive(false);
            // With worldPositionStays false the arrow sits at this transform's origin, and that
            // transform is then set to StartPoint.
            arrow.transform.SetParent(transform, false);
            transform.position = StartPoint;
            arrow.gameObject.SetActive(true);
            // Turns the transform along the flight direction, offset by -90 degrees in radians.
            transform.rotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, -Mathf.PI/2f);

            var particleSystems = arrow.GetComponentsInChildren<ParticleSystem>(true);

            foreach (var particleSystem in particleSystems)
            {
                particleSystem.gameObject.SetActive(true);
                particleSystem.Play(true);
                particleSystem.Clear(true);
                Coroutiner.StartCoroutine(RemoveParticles(particleSystem));
            }
        }

        private IEnumerator RemoveParticles(ParticleSystem ps)
        {
            yield return new WaitForEndOfFrame();
            
            // The null checks cover systems destroyed before the frame ends, such as those on the
            // damage object.
            if (ps != null)
                ps.Clear(true);
            
            yield return null;
            
            if (ps != null)
                ps.Clear(true);
        }

        protected override void Fly(Vector3 position)
        {
            base.Fly(position);
            // Moving this transform carries the arrow child along.
            transform.position = position;
        }

        protected override void FlyEnd()
        {
            Coroutiner.StartCoroutine(FlyEndPostActions());
        }

        private IEnumerator FlyEndPostActions()
        {
            CreateDamage();
            yield return new WaitForSeconds(flyEndDelay);

            // Auto-destroying systems are stopped with looping off so their existing particles can
            // finish. They are then passed to PlaceObjectInSelf before the arrow is destroyed.
            var dontDestroy = arrow.GetComponentsInChildren<ParticleSystemAutoDestroy>();
            foreach (var i in dontDestroy)
            {
                var ps = i.GetComponent<ParticleSystem>();
                if (ps != null)
                {
                    ps.Stop();
                    ps.loop = false;
                }
                PlaceObjectInSelf(i, true);
            }

            Destroy(arrow);
            arrow = null;
            OnDeactivate();
        }

        // when player loses immediatly
        protected override void OnEffectCancel()
        {
            base.OnEffectCancel();

            //fast fly
            Fly(EndPoint);
            // Calling FlyEnd right after the jump still creates the damage and deactivates through
            // the coroutine.
            FlyEnd();
        }
    }
}
