/*
 * Shows a projectile between two points. Prepare places a stopped hit effect at the target and,
 * for the main effect only, a one-off cast burst at the source. FlyStart spawns the flying object
 * and tilts its sprite toward the target, and Fly moves it on each step. FlyEnd detaches its
 * particle children, destroys it, and starts the hit effect. Cancelling snaps to the end and runs
 * FlyEnd at once.
 */
namespace Game.Battle.Visual
{
    using UnityEngine;

    public class AbilityActiveBleedingVisual : AbilityActiveP2PVisual
    {
        [SerializeField]
        private GameObject crowPrefab;
        [SerializeField]
        private ParticleSystem castBallPrefab;
        [SerializeField]
        private ParticleSystem damageEffectPrefab;
        private GameObject crow;
        private ParticleSystem castBall;
        private ParticleSystem damageEffect;
        private Transform crowTransform;

        public bool IsMainEffect { get; set; }

        protected override void Prepare()
        {
            base.Prepare();

            damageEffect = Instantiate(damageEffectPrefab, EndPoint, Quaternion.identity);
            // The hit effect stays stopped until FlyEnd plays it, and the auto-destroy component
            // is added to it only at that point.
            damageEffect.Stop(true);
            PlaceObjectInSelf(damageEffect, true);

            if(IsMainEffect)
            {
                castBall = Instantiate(castBallPrefab, StartPoint, Quaternion.identity);
                castBall.gameObject.AddComponent<ParticleSystemAutoDestroy>();
                castBall.Play(true);
                PlaceObjectInSelf(castBall, true);
            }
        }

        protected override void FlyStart()
        {
            base.FlyStart();

            crow = Instantiate(crowPrefab, StartPoint, crowPrefab.transform.rotation);
            PlaceObjectInSelf(crow);
            crowTransform = crow.transform;

            var cSprite = crow.GetComponentInChildren<SpriteRenderer>();
            if(cSprite != null)
            {
                var rot = cSprite.transform.rotation.eulerAngles;
                var diff = EndPoint - StartPoint;
                // Uses the angle of the start-to-end vector in degrees, minus 90; a target
                // straight to the right, with diff (1,0), gives -90 on z, and a target straight up
                // gives 0.
                rot.z = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg - 90;
                cSprite.transform.rotation = Quaternion.Euler(rot);
            }
        }

        protected override void Fly(Vector3 position)
        {
            base.Fly(position);
            // This needs FlyStart to have run first, because crowTransform is assigned there.
            crowTransform.position = position;
        }

        protected override void FlyEnd()
        {
            base.FlyEnd();

            // Auto-destroying particle children are stopped, set not to loop, and moved under this
            // object before the crow is destroyed, so the particles they have already emitted can
            // finish instead of being removed with it.
            var ls = crow.GetComponentsInChildren<ParticleSystemAutoDestroy>();
            foreach(var pas in ls)
            {
                var ps = pas.GetComponent<ParticleSystem>();
                if(ps != null) 
                { 
                    ps.Stop();
                    ps.loop = false;
                }

                PlaceObjectInSelf(pas);
            }

            Destroy(crow.gameObject.gameObject);
            crow = null;

            // The component is added only now, so the effect starts and cleans itself up only
            // after impact.
            damageEffect.gameObject.AddComponent<ParticleSystemAutoDestroy>();
            damageEffect.Play(true);
        }

        protected override void OnEffectCancel()
        {
            base.OnEffectCancel();
            Fly(EndPoint);
            FlyEnd();
        }
    }
}
