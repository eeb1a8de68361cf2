/*
 * Plays the rise-rates ability. OnShow clears leftovers, spawns a shine effect at Point and plays
 * its animations. A coroutine then waits runesAnimationDelay before playing the allocate animation
 * on each rune whose class is covered by RunesColors. Update counts elapsed time; once it passes
 * animationTotalTime, it destroys the shine, disables itself and deactivates. Cancelling destroys
 * the shine as well.
 */
#region Using Statements

using Core;
using Core.Multitons;
using Match3.Mechanics.Common;
using Match3.Mechanics.Runes;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;

#endregion

namespace Battle.Visual
{
    public class AbilityActiveRiseRatesVisual : AbilityActiveIdleVisual
    {
        #region Editor Props

        [SerializeField]
        private Transform heroShinePrefab;

        [SerializeField]
        private float animationTotalTime = 3;

        [SerializeField]
        private float runesAnimationDelay = 0.5f;

        #endregion

        #region Public Props

        public HeroClass RunesColors { get; set; }

        #endregion

        private Transform heroShine;
        private float currentAnimationTotalTime;

        #region AbilityVisual
        
        protected override void OnShow()
        {
            // Destroys any shine left from an earlier show and zeroes the timer, so a repeated
            // show starts fresh.
            DestroyObjects();
            base.OnShow();

            //enable updates
            enabled = true;
            
            //show particles
            var pos = Vector3.zero;

            pos = Point;
            pos.z += depthOffset;
            heroShine = (Transform)Instantiate(heroShinePrefab);
            PlaceObjectInSelf(heroShine);
            heroShine.transform.position = pos;

            var grabber = new AnimatorUtilityGrabber();
            grabber.GrabAnimationsFromObject(heroShine.gameObject, true);
            grabber.PlayGrabbedAnimations(this, 1, 0);

            StartCoroutine(ShineRunesWithDelay());
        }

        private IEnumerator ShineRunesWithDelay()
        {
            var delay = runesAnimationDelay;
            // Counts down by frame time, one frame per loop iteration.
            while (delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            MultitonBehaviour<Rune, RuneVisualMultiton>.ForEach(rune =>
            {
                RuneVisual visual = null;
                if (rune != null)
                {
                    visual = rune.Rune;
                    // A rune qualifies only if every flag in its HeroClass is also set in
                    // RunesColors; a rune with any flag outside RunesColors is left alone.
                    if (visual != null && (visual.HeroClass & RunesColors) == visual.HeroClass)
                        visual.PlayAllocateAnimation();
                }
            });
        }

        protected override void OnCancel()
        {
            base.OnCancel();
            DestroyObjects();
        }

        protected virtual void Update()
        {
            currentAnimationTotalTime += Time.deltaTime;

            // Update runs only while the component is enabled, which OnShow turns on and this
            // branch turns off.
            if (currentAnimationTotalTime > animationTotalTime)
            {
                DestroyObjects();
                enabled = false;
                OnDeactivate();
            }
        }

        #endregion

        private void DestroyObjects()
        {
            if (heroShine != null)
            {
                Destroy(heroShine.gameObject);
                heroShine = null;
            }
            currentAnimationTotalTime = 0;
        }
    }
}
