/*
 * Animates a rage shot as an arrow that moves straight from StartPoint to EndPoint. FlyStart
 * spawns the arrow and starts its first particle system, and Fly moves the arrow on each step.
 * FlyEnd drops the arrow references, spawns the damage effect beside this object and deactivates.
 * Cancelling snaps to the end point and runs the same ending.
 */
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveRageVisual : AbilityActiveP2PVisual
    {
        [SerializeField]
        private GameObject arrowPrefab;

        [SerializeField]
        private GameObject damagePrefab;

        [SerializeField]
        private float shotDelay = 0.1f;

        private GameObject arrow;
        private GameObject damage;
        private Transform arrowTransform;

        public float ShotDelay { get { return shotDelay; } }

        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);

            var sp = StartPoint;
            sp.z -= 10;
            StartPoint = sp;

            sp = EndPoint;
            sp.z -= 10;
            EndPoint = sp;
        }

        protected override void Prepare()
        {
            base.Prepare();
        }

        private void CreateDamage()
        {
            damage = Instantiate(damagePrefab);
            // The damage effect is parented to this object's parent rather than to this object,
            // then placed at the world EndPoint.
            damage.transform.SetParent(transform.parent, false);
            damage.transform.position = EndPoint;
        }

        protected override void FlyStart()
        {
            base.FlyStart();

            arrow = (GameObject)Instantiate(arrowPrefab, StartPoint, Quaternion.identity);
            arrow.transform.SetParent(transform, false);
            arrowTransform = arrow.transform;
            arrowTransform.position = StartPoint;
            arrowTransform.rotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, -Mathf.PI / 2);
            // Takes the first particle system in the arrow, inactive ones included, then activates
            // and plays it. Its particles are cleared at the end of that frame by a coroutine on
            // Core.Coroutiner.
            var ps = arrow.GetComponentsInChildren<ParticleSystem>(true)[0];
            ps.gameObject.SetActive(true);
            ps.Play(true);
            Core.Coroutiner.StartCoroutine(RemoveParticles(ps));
        }

        private System.Collections.IEnumerator RemoveParticles(ParticleSystem ps)
        {
            yield return new WaitForEndOfFrame();
            ps.Clear(true);
        }

        protected override void Fly(Vector3 position)
        {
            base.Fly(position);
            // The null check lets Fly run after FlyEnd has cleared the arrow, or before FlyStart
            // has made one.
            if (arrowTransform != null)
                arrowTransform.position = position;
        }

        protected override void FlyEnd()
        {
            base.FlyEnd();
            arrow = null;
            arrowTransform = null;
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
