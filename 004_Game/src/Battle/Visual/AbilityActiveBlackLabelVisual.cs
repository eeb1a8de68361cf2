/*
 * Builds hidden effect containers at the start and end points and reveals each one after its own
 * delay, rather than moving anything along a path. Every shot gets a label aimed at the target and
 * a damage effect at the target. Only the main effect also gets the caster icon and start effect.
 * After effectTotalTime all containers are destroyed and the visual deactivates.
 */
using System.Collections;
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveBlackLabelVisual : AbilityActiveP2PVisual
    {
        [SerializeField]
        private Transform iconPrefab;
        [SerializeField]
        private Transform startEffectPrefab;
        [SerializeField]
        private Transform labelPrefab;
        [SerializeField]
        private Transform damageEffectPrefab;

        [SerializeField]
        private float iconDelay;
        [SerializeField]
        private float startEffectDelay;
        [SerializeField]
        private float[] labelsDelays;
        [SerializeField]
        private float defaultLabelRotation;
        [SerializeField]
        private float[] damageDelays;
        [SerializeField]
        private float delaysOffset = -0.2f;
        [SerializeField]
        private float effectTotalTime = 4.0f;

        public bool IsMainEffect{ get; set; }
        /// <summary>
        /// Indexes labelsDelays and damageDelays, so it must be below both array lengths or Prepare
        /// throws.
        /// </summary>
        public int ShotIndex{ get; set; }

        protected override void Prepare()
        {
            base.Prepare();

            // Assigned after base.Prepare, so it replaces whatever value that call left in
            // flyTime.
            flyTime = 100500.0f;

            Vector3 startPoint = StartPoint;
            startPoint.z += depthOffset;
            StartPoint = startPoint;

            Vector3 endPoint = EndPoint;
            endPoint.z += depthOffset;
            EndPoint = endPoint;

            if(IsMainEffect)
            {
                Transform icon = BuildContainer(StartPoint, iconPrefab, false);
                icon.gameObject.SetActive(false);
                // With the default delaysOffset of -0.2, subtracting it adds 0.2 seconds, so an
                // iconDelay of 0.5 shows the icon at 0.7 seconds.
                StartCoroutine(InvokeWithDelay(iconDelay - delaysOffset, ()=>{ icon.gameObject.SetActive(true);}));

                Transform startEffect = BuildContainer(StartPoint, startEffectPrefab, false);
                startEffect.gameObject.SetActive(false);
                StartCoroutine(InvokeWithDelay(startEffectDelay - delaysOffset, ()=>{ startEffect.gameObject.SetActive(true);}));
            }

            Transform cudgel = BuildContainer(StartPoint, labelPrefab, false);
            // Points the label along the start-to-end direction, turned by defaultLabelRotation
            // minus 90 degrees, converted to radians.
            cudgel.localRotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, (defaultLabelRotation - 90.0f) * Mathf.Deg2Rad);
            cudgel.gameObject.SetActive(false);
            StartCoroutine(InvokeWithDelay(labelsDelays[ShotIndex] - delaysOffset, ()=>{ cudgel.gameObject.SetActive(true);}));

            Transform damageEffect = BuildContainer(EndPoint, damageEffectPrefab, false);
            damageEffect.gameObject.SetActive(false);
            StartCoroutine(InvokeWithDelay(damageDelays[ShotIndex] - delaysOffset, ()=>{ damageEffect.gameObject.SetActive(true);}));

            // These coroutines run on this component, so they stop if its object is destroyed or
            // deactivated first.
            StartCoroutine(DeactivateWithDelay(effectTotalTime));
        }

        private IEnumerator InvokeWithDelay(float delay, System.Action invokable)
        {
            yield return new WaitForSeconds(delay);

            if(invokable!=null)
            {
                invokable();
            }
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
