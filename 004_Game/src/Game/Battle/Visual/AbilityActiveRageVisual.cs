/*
 * Shoots a projectile straight from start to end. FlyStart spawns the arrow, aims it and briefly
 * fires its first particle system, Fly moves the arrow, and FlyEnd drops the arrow references,
 * spawns the damage effect at the end point and deactivates.
 */
namespace Game.Battle.Visual {
    using System.Collections;
    using UnityEngine;

    public class AbilityActiveRageVisual : AbilityActiveP2PVisual {
        [SerializeField]
        private float shotDelay = 0.1f;
        public float ShotDelay { get { return this.shotDelay; } }

        [SerializeField]
        private GameObject arrowPrefab;
        [SerializeField]
        private GameObject damagePrefab;

        private GameObject arrow;
        private GameObject damage;
        private Transform arrowTransform;

        public override void Execute(bool isEnemy) {
            base.Execute(isEnemy);
            var startPoint = this.StartPoint;
            startPoint.z -= 10f;
            this.StartPoint = startPoint;
            var endPoint = this.EndPoint;
            endPoint.z -= 10f;
            this.EndPoint = endPoint;
        }

        protected override void Prepare() {
            base.Prepare();
        }

        private void CreateDamage() {
            this.damage = Object.Instantiate(this.damagePrefab);
            // Parented to this object's parent rather than to this object, then placed in world
            // space at EndPoint.
            this.damage.transform.SetParent(this.transform.parent, false);
            this.damage.transform.position = this.EndPoint;
        }

        protected override void FlyStart() {
            base.FlyStart();
            
            this.arrow = Object.Instantiate(this.arrowPrefab, this.StartPoint, Quaternion.identity);
            // Reparenting with worldPositionStays false keeps the local values, so the world
            // position is set again on the next line.
            this.arrow.transform.SetParent(this.transform, false);
            this.arrowTransform = this.arrow.transform;
            this.arrowTransform.position = this.StartPoint;
            this.arrowTransform.rotation = Quaternion2DHelper.RotationWithDirection(this.EndPoint - this.StartPoint, -90f * Mathf.Deg2Rad);

            // Takes the first particle system found, inactive ones included; the arrow prefab must
            // contain at least one.
            var particleSystem = this.arrow.GetComponentsInChildren<ParticleSystem>(true)[0];
            particleSystem.gameObject.SetActive(true);
            particleSystem.Play(true);
            // The system plays and is cleared at the end of the frame, removing the particles
            // emitted in that frame.
            Coroutiner.StartCoroutine(this.RemoveParticles(particleSystem));
        }

        private IEnumerator RemoveParticles(ParticleSystem ps) {
            yield return new WaitForEndOfFrame();
            ps.Clear(true);
        }

        protected override void Fly(Vector3 position) {
            base.Fly(position);
            // arrowTransform is null before FlyStart and after FlyEnd, so a cancel that calls Fly
            // in either state moves nothing.
            if (this.arrowTransform != null)
            this.arrowTransform.position = position;
        }

        protected override void FlyEnd() {
            base.FlyEnd();
            // Only the references are cleared, so later Fly calls skip the arrow.
            this.arrow = null;
            this.arrowTransform = null;
            this.CreateDamage();
            this.OnDeactivate();
        }

        protected override void OnEffectCancel() {
            base.OnEffectCancel();
            this.Fly(this.EndPoint);
            this.FlyEnd();
        }
    }
}
