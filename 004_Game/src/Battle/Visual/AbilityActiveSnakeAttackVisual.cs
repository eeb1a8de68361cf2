/*
 * Animates a snake shot. Execute pulls both endpoints 10 units along negative z. FlyStart spawns
 * the arrow at this transform's origin, aims the transform at the target and plays the arrow's
 * first particle system, and Fly moves the transform so the arrow follows. FlyEnd runs a coroutine
 * on Coroutiner that waits flyEndDelay, winds down the arrow's auto-destroying particles, destroys
 * the arrow, spawns a timed damage effect and deactivates. Cancelling snaps to the end point and
 * runs the same ending.
 */
using Core;

using System.Collections;

using UnityEngine;

namespace Battle.Visual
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
            // The damage effect goes under this object's parent and is destroyed after
            // damageLifeTime seconds.
            damage.transform.SetParent(transform.parent, false);
            damage.transform.position = EndPoint;
            Destroy(damage, damageLifeTime);
        }

        protected override void FlyStart()
        {
            base.FlyStart();

            arrow = (GameObject)Instantiate(arrowPrefab, Vector3.zero, Quaternion.identity);
            arrow.transform.SetParent(transform, false);
            transform.position = StartPoint;
            transform.rotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, -Mathf.PI / 2);

            // Activates and plays the first particle system in the arrow, inactive ones included,
            // and clears its particles at the end of that frame.
            var ps = arrow.GetComponentsInChildren<ParticleSystem>(true)[0];
            ps.gameObject.SetActive(true);
            ps.Play(true);
            Coroutiner.StartCoroutine(RemoveParticles(ps));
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

        private System.Collections.IEnumerator FlyEndPostActions()
        {
            yield return new WaitForSeconds(flyEndDelay);
            // arrow is null when FlyEnd runs without an earlier FlyStart, or runs a second time;
            // the empty array lets the loop do nothing.
            var dontDestroy = arrow != null ? arrow.GetComponentsInChildren<ParticleSystemAutoDestroy>() : new ParticleSystemAutoDestroy[0];
            foreach (var i in dontDestroy)
            {
                ParticleSystem ps = i.GetComponent<ParticleSystem>();
                if (ps != null)
                {
                    ps.Stop();
                    ps.loop = false;
                }
                PlaceObjectInSelf(i);
            }
            if (arrow != null)
                Destroy(arrow);
            arrow = null;
            // Here the damage appears only after flyEndDelay has passed.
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
