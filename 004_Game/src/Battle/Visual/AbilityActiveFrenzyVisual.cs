/*
 * Plays a timed effect around a caster and the heroes it affects. OnShow clears any previous
 * spawn, places a pig and two smoke objects at the caster and a pig at each other affected hero,
 * then starts every animation gathered from their AnimatorUtility components on this object's
 * coroutines. Update accumulates frame time and, after animationTotalTime seconds, destroys
 * everything, disables itself and calls OnDeactivate. OnCancel and each new OnShow share
 * DestroyObjects, which stops the coroutines and resets the timer, so a reshow starts clean with a
 * full duration.
 */
using System.Collections;
using System.Collections.Generic;
using Match3;
using Match3.Mechanics;
using Match3.Visual;
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveFrenzyVisual : AbilityActiveIdleVisual
    {
        [SerializeField] private Transform pigForCasterPrefab = null;
        [SerializeField] private Transform pigForOtherPrefab = null;
        [SerializeField] private Transform smokePrefab = null;
        [SerializeField] private Transform smokeRocketPrefab = null;

        [SerializeField] protected float animationTotalTime = 3f;

        /// <summary>
        /// Seconds since the show began; Update compares it with animationTotalTime and
        /// DestroyObjects zeroes it.
        /// </summary>
        protected float currentAnimationTotalTime = 0f;

        private Transform pigForCaster = null;
        /// <summary>
        /// One pig per affected hero other than the caster.
        /// </summary>
        private List<Transform> pigForOther = new List<Transform>(4);
        private Transform smoke = null;
        private Transform smokeRocket = null;

        public HeroIcon CasterHero { get; set; }

        /// <summary>
        /// May be null; null entries and the caster itself are skipped.
        /// </summary>
        public List<HeroIcon> AffectedHeroes { get; set; }

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void OnShow()
        {
            DestroyObjects();
            base.OnShow();
            // Re-enables Update, which switches itself off at the end of each show.
            enabled = true;
            if (CasterHero != null)
            {
                // Without a caster, the Point already set is kept.
                Point = CasterHero.Position;
            }
            List<AnimatorUtility> utilities = new List<AnimatorUtility>(10);
            AnimatorUtility[] tmpAnimatorUtils = null;
            Vector3 position = this.Point;
            position.z += depthOffset;

            // spawn and get utility for hero
            pigForCaster = Instantiate(pigForCasterPrefab);
            PlaceObjectInSelf(pigForCaster);
            Vector3 pigPosition = position;
            // The caster pig sits one unit lower on z than the smoke; the other pigs get the same
            // -1 shift.
            pigPosition.z -= 1f;
            pigForCaster.position = pigPosition;
            tmpAnimatorUtils = pigForCaster.GetComponentsInChildren<AnimatorUtility>(true);
            utilities.AddRange(tmpAnimatorUtils);

            // spawn and get utilities for smokes
            smoke = Instantiate(smokePrefab);
            PlaceObjectInSelf(smoke);
            smoke.position = position;
            tmpAnimatorUtils = smoke.GetComponentsInChildren<AnimatorUtility>(true);
            utilities.AddRange(tmpAnimatorUtils);

            smokeRocket = Instantiate(smokeRocketPrefab);
            PlaceObjectInSelf(smokeRocket);
            smokeRocket.position = position;
            tmpAnimatorUtils = smokeRocket.GetComponentsInChildren<AnimatorUtility>(true);
            utilities.AddRange(tmpAnimatorUtils);

            // for each ENEMY HEROES spawn and get utilities for pigs
            if(AffectedHeroes != null)
            {
                foreach (HeroIcon hero in AffectedHeroes)
                {
                    if ((hero != null) && (hero != CasterHero))
                    {
                        position = hero.Position;
                        position.z += depthOffset - 1f;

                        Transform pig = Instantiate(pigForOtherPrefab);
                        PlaceObjectInSelf(pig);
                        pig.position = position;
                        pigForOther.Add(pig);
                        tmpAnimatorUtils = pig.GetComponentsInChildren<AnimatorUtility>(true);
                        utilities.AddRange(tmpAnimatorUtils);
                    }
                }
            }
            // iterate all obtained utilities, play animations on animated objects
            // and remove obtained utilities
            foreach (AnimatorUtility u in utilities)
            {
                // Each animated object gets its own coroutine, and each AnimatorUtility component
                // is destroyed once all its objects have been started.
                foreach (AnimatorUtility.AnimatedObject obj in u.AnimatedObjects)
                {
                    StartCoroutine(PlayAnimationOfObject(obj));
                }
                Destroy(u);
            }
            utilities.Clear();
            // Sets the global time scale to 1; the countdowns here and in Update use
            // Time.deltaTime, which that scale multiplies.
            Time.timeScale = 1f;
        }

        private IEnumerator PlayAnimationOfObject(AnimatorUtility.AnimatedObject obj)
        {
            // fast-set all animators have zero spped to fix rare glitch
            obj.ForEachAnimator(a => { a.speed = 0f; });

            // wait till need frame
            float delay = obj.Delay;
            // Uses >= so a Delay of 0 still waits one frame, and any delay ends on a whole frame.
            while (delay >= 0f)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            // restore speed on animators
            // play animations on animators
            obj.ForEachAnimator(a =>
            {
                a.speed = 1f;
                // Animators without the state are set back to speed 1 but are not restarted.
                if (a.HasState(0, obj.StateHash))
                {  // animator has animation - start it
                    a.Play(obj.StateHash, 0);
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
            if (currentAnimationTotalTime > animationTotalTime)
            {
                DestroyObjects();
                enabled = false;
                OnDeactivate();
            }
        }

        private void DestroyObjects()
        {
            // Stopping coroutines first keeps pending PlayAnimationOfObject calls from reaching
            // animators that are about to be destroyed.
            StopAllCoroutines();
            if (pigForCaster != null)
            {
                Destroy(pigForCaster.gameObject);
                pigForCaster = null;
            }
            foreach (Transform pig in pigForOther)
            {
                Destroy(pig.gameObject);
            }
            pigForOther.Clear();
            if (smoke != null)
            {
                Destroy(smoke.gameObject);
                smoke = null;
            }
            if (smokeRocket != null)
            {
                Destroy(smokeRocket.gameObject);
                smokeRocket = null;
            }

            currentAnimationTotalTime = 0f; // just in case - reset time accumulator
        }
    }
}
