/*
 * Drives a fireball particle effect along the path given to AbilityActiveP2PVisual. Prepare spawns
 * a looping fireball at StartPoint and a stopped explosion at EndPoint. Fly moves the fireball to
 * each position it is given, and FlyEnd tears the fireball down and plays the explosion once. Fly
 * and FlyEnd read the fireball fields set in Prepare, so Prepare has to run first. Cancelling
 * jumps straight to the end state through the same two calls.
 */
using Match3;
using Match3.Mechanics;
using Match3.Mechanics.Common;
using Match3.Visual;
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveFireballVisual : AbilityActiveP2PVisual
    {
        [SerializeField] private ParticleSystem fireballPrefab = null;
        [SerializeField] private ParticleSystem bigbangPrefab = null;

        private ParticleSystem fireball;
        private ParticleSystem bigbang;

        private Transform fireballTransform = null;
        private Transform bigbangTransform = null;

        protected override void Prepare()
        {
            base.Prepare();
            fireball = (ParticleSystem)Instantiate(fireballPrefab, StartPoint, Quaternion.identity);
            bigbang = Instantiate(bigbangPrefab);
            PlaceObjectInSelf(fireball);
            PlaceObjectInSelf(bigbang);
            // Both systems are stopped right after spawning so neither plays early; only the
            // fireball is restarted below, and the explosion waits for FlyEnd.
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
            // Child systems carrying ParticleSystemAutoDestroy are moved into this object before
            // the fireball is destroyed, and are stopped and set to non-looping, so they are not
            // destroyed together with the fireball object.
            ParticleSystemAutoDestroy[] childParticles = fireball.gameObject.GetComponentsInChildren<ParticleSystemAutoDestroy>();
            foreach (ParticleSystemAutoDestroy child in childParticles)
            {
                ParticleSystem childParticle = child.GetComponent<ParticleSystem>();
                if (childParticle != null)
                {
                    childParticle.Stop();
                    childParticle.loop = false;
                }
                PlaceObjectInSelf(child);
            } 

            Destroy(fireball.gameObject);
            fireball = null;
            // The explosion plays once, non-looping, and gets ParticleSystemAutoDestroy added
            // after it starts.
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
