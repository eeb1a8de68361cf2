/*
 * Stages a timed cudgel strike from a start point to an end point. Prepare builds an optional
 * caster icon, a cudgel stretched along the line and a damage effect, keeps each one hidden, and
 * switches each on from its own delay coroutine. ShotIndex picks this shot's delays, so several
 * instances can stagger their strikes. Flight end and final teardown both fire from coroutines on
 * fixed timers.
 */
namespace Game.Battle.Visual {
    using System;
    using System.Collections;
    using UnityEngine;

    public class AbilityActivePigCudgelsVisual : AbilityActiveP2PVisual {
        [SerializeField]
        private Transform iconPrefab;
        [SerializeField]
        private Transform cudgelPrefab;
        [SerializeField]
        private Transform damageEffectPrefab;
        [SerializeField]
        private float defaultCudgelRotation = 11.19148f;
        [SerializeField]
        private float iconDelay;
        /// <summary>
        /// Indexed by ShotIndex, so it needs more entries than the largest ShotIndex used;
        /// damageDelays has the same requirement.
        /// </summary>
        [SerializeField]
        private float[] cudgelDelays;
        [SerializeField]
        private float[] damageDelays;
        /// <summary>
        /// Subtracted from every delay, so the default -0.2 makes each one fire 0.2 s later: an
        /// iconDelay of 0.5 becomes 0.7 s.
        /// </summary>
        [SerializeField]
        private float delaysOffset = -0.2f;
        [SerializeField]
        private float effectTotalTime = 4.0f;
        public bool IsMainEffect {
            get;
            set;
        }
        public int ShotIndex {
            get;
            set;
        }
        protected override void Prepare() {
            base.Prepare();
            this.flyTime = 100500f;

            var startPoint = this.StartPoint;
            startPoint.z += this.depthOffset;
            this.StartPoint = startPoint;
            
            Vector3 endPoint = this.EndPoint;
            endPoint.z += this.depthOffset;
            this.EndPoint = endPoint;

            // Only the main instance shows the caster icon, so parallel shots do not stack several
            // icons.
            if (this.IsMainEffect) {
                var icon = this.BuildContainer(this.StartPoint, this.iconPrefab, false);
                icon.gameObject.SetActive(false);
                this.StartCoroutine(this.InvokeWithDelay(this.iconDelay - this.delaysOffset, () => icon.gameObject.SetActive(true)));
            }

            var cudgel = this.BuildContainer(StartPoint, this.cudgelPrefab, false);
            // The extra rotation is given in radians; with the default it is 11.19148 - 90 =
            // -78.80852 degrees before conversion.
            cudgel.localRotation = Quaternion2DHelper.RotationWithDirection(this.EndPoint - this.StartPoint, (this.defaultCudgelRotation - 90f) * Mathf.Deg2Rad);
            cudgel.gameObject.SetActive(false);
            float angle = cudgel.rotation.eulerAngles.z;
            // Stretches the cudgel's local y by 1/cos of its world z angle, so the tilted piece
            // keeps its vertical reach: at 60 degrees dy is 2.
            float dy = 1f / Mathf.Cos(angle * Mathf.PI / 180f);
            Vector3 cudgelScale = new Vector3(1, dy, 0);
            // Enemy strikes mirror the cudgel vertically.
            if (this.isEnemy) {
                cudgelScale.y = -cudgelScale.y;
            }
            cudgel.localScale = cudgelScale;           
            this.StartCoroutine(this.InvokeWithDelay(this.cudgelDelays[this.ShotIndex] - this.delaysOffset, () => cudgel.gameObject.SetActive(true)));
            
            var damageEffect = this.BuildContainer(EndPoint, damageEffectPrefab, false);
            damageEffect.gameObject.SetActive(false);
            this.StartCoroutine(this.InvokeWithDelay(this.damageDelays[this.ShotIndex] - this.delaysOffset, () => damageEffect.gameObject.SetActive(true)));
            
            // Ends the flight partway through the effect, later for higher shots: with
            // effectTotalTime 4 and ShotIndex 2 this is 4/2.2 + 0.2, about 2.02 s.
            this.StartCoroutine(this.InvokeActionAfterDelay(this.effectTotalTime / 2.2f + 0.1f * ShotIndex, () => {
                FlyEnd();
            }));
            
            // Container removal and deactivation wait for the full effect time, whenever the
            // flight ended.
            StartCoroutine(DeactivateWithDelay(this.effectTotalTime));
        }

        private IEnumerator InvokeWithDelay(float delay, Action invokable) {
            yield return new WaitForSeconds(delay);
            if (invokable != null) invokable();
        }

        private IEnumerator DeactivateWithDelay(float delay) {
            yield return new WaitForSeconds(delay);
            this.DestroyContainers();
            this.OnDeactivate();
        }
        
        protected override void OnEffectCancel() {
            base.OnEffectCancel();
            // On cancel the visual snaps to the end point and runs the same flight-end step the
            // timer would.
            this.Fly(this.EndPoint);
            this.FlyEnd();
        }
    }
}
