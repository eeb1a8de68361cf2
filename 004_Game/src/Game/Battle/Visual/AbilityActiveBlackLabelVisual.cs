/*
 * Plays a timed strike visual between StartPoint and EndPoint without moving anything along the
 * path. Prepare builds every piece up front as a hidden container and starts one coroutine per
 * piece that shows it after its own delay. Only the main effect adds the icon and the start
 * effect. Every shot adds its own aimed label and hit effect, taking their delays from the arrays
 * at ShotIndex. A separate coroutine destroys all containers after effectTotalTime, and cancelling
 * jumps straight to the flight end.
 */
namespace Game.Battle.Visual
{
    using System.Collections;
    using UnityEngine;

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
        /// <summary>
        /// Indexed by ShotIndex, so this array and damageDelays each need at least ShotIndex + 1
        /// entries.
        /// </summary>
        [SerializeField]
        private float[] labelsDelays;
        [SerializeField]
        private float defaultLabelRotation;
        [SerializeField]
        private float[] damageDelays;
        /// <summary>
        /// Subtracted from every delay, so the default -0.2 makes each piece appear 0.2 s after its
        /// configured delay; for example, an iconDelay of 0.5 shows the icon at 0.7 s.
        /// </summary>
        [SerializeField]
        private float delaysOffset = -0.2f;

        [SerializeField]
        private float effectTotalTime = 4;

        public bool IsMainEffect { get; set; }
        public int ShotIndex { get; set; }

        protected override void Prepare()
        {
            base.Prepare();
            flyTime = 100500;

            var startPoint = StartPoint;
            // Both ends are pushed by depthOffset on z before any container is built, so every
            // piece is created at the shifted depth.
            startPoint.z += depthOffset;
            StartPoint = startPoint;

            var endPoint = EndPoint;
            endPoint.z += depthOffset;
            EndPoint = endPoint;

            if(IsMainEffect)
            {

                // Иконка
                var icon = BuildContainer(StartPoint, iconPrefab);
                icon.gameObject.SetActive(false);
                StartCoroutine(InvokeWithDelay(iconDelay - delaysOffset, ()
                    => icon.gameObject.SetActive(true)));

                // Начальный эффект
                var startEffect = BuildContainer(StartPoint, startEffectPrefab);
                startEffect.gameObject.SetActive(false);
                StartCoroutine(InvokeWithDelay(startEffectDelay - delaysOffset, ()
                    => startEffect.gameObject.SetActive(true)));
            }

            // Дубина
            var cudgel = BuildContainer(StartPoint, labelPrefab);
            // Aims the label along the start-to-end direction; defaultLabelRotation is in degrees,
            // is reduced by 90, and is converted to radians before it is passed in.
            cudgel.localRotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, (defaultLabelRotation - 90) * Mathf.Deg2Rad);
            cudgel.gameObject.SetActive(false);
            StartCoroutine(InvokeWithDelay(labelsDelays[ShotIndex] - delaysOffset, ()
                => cudgel.gameObject.SetActive(true)));

            // Враг получает удар
            var damageEffect = BuildContainer(EndPoint, damageEffectPrefab);
            damageEffect.gameObject.SetActive(false);
            StartCoroutine(InvokeWithDelay(damageDelays[ShotIndex] - delaysOffset, ()
                => damageEffect.gameObject.SetActive(true)));

            // Teardown is timed from Prepare rather than from when the last piece appears.
            StartCoroutine(DeactivateWithDelay(effectTotalTime));
        }

        private IEnumerator InvokeWithDelay(float delay, System.Action invokable)
        {
            yield return new WaitForSeconds(delay);
            // A null action only finishes the wait and does nothing else.
            if(invokable != null)
                invokable();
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
