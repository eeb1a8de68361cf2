/*
 * Plays a fixed-length effect. Prepare applies depthOffset to both ends, builds the icon and start
 * effect at the start point at once, and starts a timer. The inherited flight builds a projectile
 * at the start, moves it on each Fly call and adds a damage effect at the end. Only the timer,
 * after effectTotalTime, destroys the containers and deactivates, whatever stage the flight has
 * reached.
 */
using System.Collections;
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveDeathDischargeVisual : AbilityActiveP2PVisual
    {
        [SerializeField]
        private Transform iconPrefab;
        [SerializeField]
        private Transform startEffectPrefab;
        [SerializeField]
        private Transform flyPrefab;
        [SerializeField]
        private Transform damagePrefab;

        private Transform fly;
        
        [SerializeField]
        private float effectTotalTime = 4.0f;

        protected override void Prepare()
        {
            base.Prepare();

            Vector3 startPoint = StartPoint;
            startPoint.z += depthOffset;
            StartPoint = startPoint;

            Vector3 endPoint = EndPoint;
            endPoint.z += depthOffset;
            EndPoint = endPoint;

            Transform icon = BuildContainer(StartPoint, iconPrefab, false);
            Transform startEffect = BuildContainer(StartPoint, startEffectPrefab, false);
            StartCoroutine(DeactivateWithDelay(effectTotalTime));
        }

        protected override void FlyStart()
        {
            base.FlyStart();

            fly = BuildContainer(StartPoint, flyPrefab, false);
        }

        protected override void Fly(Vector3 position)
        {
            base.Fly(position);

            fly.position = position;
        }

        protected override void FlyEnd()
        {
            // Arrival only adds the hit effect. Deactivation is left to the timer started in
            // Prepare.
            Transform damage = BuildContainer(EndPoint, damagePrefab, false);
        }

        private IEnumerator DeactivateWithDelay(float delay)
        {
            yield return new WaitForSeconds(delay);

            DestroyContainers();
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
