/*
 * Delays the visual's show step. Each activation starts a countdown of delayBeforeShow seconds and
 * cancels any countdown still pending. Subclasses draw their effects in OnShow when the countdown
 * runs out.
 */
using System.Collections;
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityActiveIdleVisual : AbilityActiveVisual
    {
        [SerializeField]
        protected float delayBeforeShow = 0f;

        [SerializeField]
        private Vector3 testPoint = new Vector3(4f, 7f, 0);

        public Vector3 Point { get; set; }


        /// <summary>
        /// Uses the inspector test point and passes false for isEnemy, whatever the argument.
        /// </summary>
        public override void TestExecute(bool isEnemy)
        {
            Point = testPoint;
            base.TestExecute(false);
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // A second activation during the countdown drops the earlier one and lets subclasses
            // clean up through OnCancel before restarting.
            if (activeAnimation != null)
            {
                StopCoroutine(activeAnimation);
                activeAnimation = null;
                OnCancel();
            }

            StartCoroutine(activeAnimation = ShowWithDelay(delayBeforeShow));
        }

        private IEnumerator activeAnimation;

        protected virtual void OnCancel()
        {
        }

        protected virtual void OnShow()
        {
        }

        /// <summary>
        /// With a delay of zero the loop is skipped, and OnShow runs inside StartCoroutine before
        /// OnActivate returns. Clearing activeAnimation afterwards keeps a later activation from
        /// calling OnCancel.
        /// </summary>
        private IEnumerator ShowWithDelay(float delay)
        {
            while (delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            OnShow();
            activeAnimation = null;
        }
    }
}
