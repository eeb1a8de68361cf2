/*
 * Animates a crow flying from caster to target. Prepare places a stopped hit effect at the target
 * and, for the main effect only, a self-destroying cast burst at the start. FlyStart spawns the
 * crow facing the target and Fly moves it. FlyEnd hands the crow's trail particles to this object,
 * destroys the crow and plays the hit effect. A cancel jumps straight to the end.
 */
using UnityEngine;

namespace Battle.Visual
{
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

        public bool IsMainEffect{ get; set; }

        protected override void Prepare()
        {
            base.Prepare();

            damageEffect = (ParticleSystem)Instantiate(damageEffectPrefab, EndPoint, Quaternion.identity);
            // Stopped together with its children so it stays idle until FlyEnd plays it.
            damageEffect.Stop(true);
            PlaceObjectInSelf(damageEffect, true);

            if(IsMainEffect)
            {
                castBall = (ParticleSystem)Instantiate(castBallPrefab, StartPoint, Quaternion.identity);
                castBall.gameObject.AddComponent<ParticleSystemAutoDestroy>();
                castBall.Play(true);
                PlaceObjectInSelf(castBall, true);
            }
        }

        protected override void FlyStart()
        {
            base.FlyStart();

            crow = (GameObject)Instantiate(crowPrefab, StartPoint, crowPrefab.transform.rotation);
            PlaceObjectInSelf(crow, true);
            crowTransform = crow.transform;

            SpriteRenderer sr = crow.GetComponentInChildren<SpriteRenderer>();
            if(sr!=null)
            {
                Vector3 rotation = sr.transform.rotation.eulerAngles;
                Vector3 diff = EndPoint - StartPoint;
                // Turns the sprite so its up axis points at the target. A flight along +y gives
                // atan2 of 90 degrees, minus 90 = 0. A flight along +x gives 0 minus 90 = -90.
                rotation.z = Mathf.Atan2(diff.y, diff.x)*180/Mathf.PI - 90.0f;
                sr.transform.rotation = Quaternion.Euler(rotation);
            }
        }

        protected override void Fly(Vector3 position)
        {
            base.Fly(position);

            crowTransform.position = position;
        }

        protected override void FlyEnd()
        {
            base.FlyEnd();

            // Each trail is stopped and unlooped, then moved out from under the crow. This lets it
            // survive the crow's destruction below and fade out on its own.
            ParticleSystemAutoDestroy[] psa = crow.GetComponentsInChildren<ParticleSystemAutoDestroy>();
            for(int i=0; i<psa.Length; i++)
            {
                ParticleSystem ps = psa[i].GetComponent<ParticleSystem>();

                if(ps!=null)
                {
                    ps.Stop();
                    ps.loop = false;
                }

                PlaceObjectInSelf(psa[i], true);
            }

            Destroy(crow.gameObject);
            crow = null;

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
