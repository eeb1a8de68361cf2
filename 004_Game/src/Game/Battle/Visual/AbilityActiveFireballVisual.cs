/*
 * Moves a looping fireball particle system from the start point to the end and swaps it for a
 * one-shot explosion on arrival. Prepare creates and stops both systems, parks the explosion at
 * EndPoint and starts the fireball looping. Fly moves only the fireball. FlyEnd releases the
 * fireball's auto-destroying children, destroys the fireball and plays the explosion.
 */
using System;
using UnityEngine;

namespace Game.Battle.Visual
{
	public class AbilityActiveFireballVisual : AbilityActiveP2PVisual
    {
        [SerializeField]
        private ParticleSystem fireballPrefab;

        [SerializeField]
        private ParticleSystem bigbangPrefab;

        private ParticleSystem fireball;
        private ParticleSystem bigbang;
        private Transform fireballTransform;
        private Transform bigbangTransform;

        protected override void Prepare()
        {
            base.Prepare();
            fireball = UnityEngine.Object.Instantiate(fireballPrefab, StartPoint, Quaternion.identity);
            bigbang = UnityEngine.Object.Instantiate(bigbangPrefab);
            PlaceObjectInSelf(fireball, true);
            PlaceObjectInSelf(bigbang, true);
            // Both start stopped, and only the fireball is restarted, looping. The explosion waits
            // at EndPoint until FlyEnd.
            fireball.Stop();
            bigbang.Stop();
            fireballTransform = fireball.transform;
            bigbangTransform = bigbang.transform;
            fireballTransform.position = StartPoint;
            bigbangTransform.position = EndPoint;

            fireball.loop = true;
            fireball.Play();
        }

        protected override void FlyStart()
        {
            base.FlyStart();
        }

        protected override void Fly(Vector3 position)
        {
            base.Fly(position);
            fireballTransform.position = position;
        }

        protected override void FlyEnd()
        {
            base.FlyEnd();
            // Each child carrying ParticleSystemAutoDestroy is stopped, set not to loop and passed
            // to PlaceObjectInSelf before Destroy removes the fireball object and whatever is
            // still under it.
            var autoDestroys = fireball.gameObject.GetComponentsInChildren<ParticleSystemAutoDestroy>();
            foreach (var autoDestroy in autoDestroys)
            {
                var particleSystem = autoDestroy.GetComponent<ParticleSystem>();
                if (particleSystem != null)
                {
                    particleSystem.Stop();
                    particleSystem.loop = false;
                }
                PlaceObjectInSelf(autoDestroy, true);
            }
            UnityEngine.Object.Destroy(fireball.gameObject);
            fireball = null;

            // The explosion plays once, not looping, at the spot set in Prepare.
            bigbang.loop = false;
            bigbang.Play();

            bigbang.gameObject.AddComponent<ParticleSystemAutoDestroy>();
        }

        protected override void OnEffectCancel()
        {
            base.OnEffectCancel();
            Fly(EndPoint);
            FlyEnd();
        }
    }
}
