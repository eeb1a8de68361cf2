/*
 * Plays a timed effect at Point. OnShow clears any earlier spawn, places an animal head, sparkles,
 * smoke and a light there, and starts a coroutine that waits and then moves the head vertically
 * along a curve. Update drives the rest from one accumulated timer: once it reaches
 * runesPulseDelay it makes each rune of the Berserk hero class play a fake pulse. Once it passes
 * animationTotalTime it destroys the spawned objects, disables itself and calls OnDeactivate;
 * OnCancel uses the same cleanup.
 */
using System.Collections;
using UnityEngine;
using Match3;
using Match3.Mechanics;
using Match3.Mechanics.Common;
using Match3.Mechanics.Runes;
using Match3.Visual;

namespace Battle.Visual
{
    public class AbilityActiveFuryVisual : AbilityActiveIdleVisual
    {
        [SerializeField] protected Transform animalHeadPrefab = null;
        [SerializeField] protected Transform sparclesPrefab = null;
        [SerializeField] protected Transform smokePrefab = null;
        [SerializeField] protected Transform iconLightPrefab = null;

        /// <summary>
        /// Rise distance of the head; for enemies the same distance is applied downward.
        /// </summary>
        [SerializeField] protected float animalHeadTranslateHeight = 1f;
        [SerializeField] protected float animalHeadTranslateTime = 1.15f;
        [SerializeField] protected float animalHeadTranslateDelay = 1f;
        /// <summary>
        /// Optional easing; when null, the motion is linear in time.
        /// </summary>
        [SerializeField] protected AnimationCurve animalHeadTranslateCurve = null;

        [SerializeField] protected float animationTotalTime = 3f;

        [SerializeField] protected float runesPulseDelay = 2f;

        protected float currentAnimationTotalTime = 0f;

        protected Transform animalHead = null;
        protected Transform sparcles = null;
        protected Transform smoke = null;
        protected Transform iconLight = null;

        protected bool runesPulsed = false;

        protected override void OnShow()
        {
            // Clearing first lets a new show begin while an earlier one is still running, also
            // zeroing the timer and the pulse flag.
            DestroyObjects();
            base.OnShow();
            // Update switches itself off at the end of each show, so it is turned back on here.
            enabled = true;
            Vector3 position = this.Point;
            position.z += depthOffset;
            animalHead = Instantiate(animalHeadPrefab);
            sparcles = Instantiate(sparclesPrefab);
            smoke = Instantiate(smokePrefab);
            iconLight = Instantiate(iconLightPrefab);
            PlaceObjectInSelf(animalHead);
            PlaceObjectInSelf(sparcles);
            PlaceObjectInSelf(smoke);
            PlaceObjectInSelf(iconLight);
            animalHead.position = position;
            sparcles.position = position;
            smoke.position = position;
            iconLight.position = position;
            StartCoroutine(PlayAnimalHeadAnimation());
        }

        private IEnumerator PlayAnimalHeadAnimation()
        {
            float time = animalHeadTranslateDelay;
            while (time > 0f)
            {
                time -= Time.deltaTime;
                yield return null;
            } // delay before translate

            // Read after the delay, so the motion is measured from wherever the head is at that
            // moment.
            Vector3 startPos = animalHead.position;
            time = animalHeadTranslateTime;
            float elapsed = 0f;
            while (elapsed <= time)
            {
                // t is computed after elapsed advances, so the last frame passes the end. The clamp
                // makes the final frame use exactly 1 before the curve.
                elapsed += Time.deltaTime;
                float t = elapsed / time;
                if (t > 1f)
                {
                    t = 1f;
                }
                if (animalHeadTranslateCurve != null)
                {
                    t = animalHeadTranslateCurve.Evaluate(t);
                }
                // Enemies flip the offset so the head moves down. Example: height 1, curve null,
                // half the translate time elapsed gives t 0.5, so the head sits 0.5 above its
                // start for a player and 0.5 below for an enemy.
                if (isEnemy)
                {
                    t = -t;
                }
                Vector3 pos = startPos;
                pos.y += animalHeadTranslateHeight * t;
                animalHead.position = pos;
                yield return null;
            }
        }

        protected override void OnCancel()
        {
            base.OnCancel();
            DestroyObjects();
        }

        protected virtual void Update()
        {
            currentAnimationTotalTime += Time.deltaTime;

            // runesPulsed is reset by DestroyObjects, so each show pulses once.
            if ((!runesPulsed) && (currentAnimationTotalTime >= runesPulseDelay))
            {
                // Scans every live RuneVisualMultiton and skips those with no rune.
                foreach (RuneVisualMultiton rvm in MultitonBehaviour<Rune, RuneVisualMultiton>.AllInstances)
                {
                    if ((rvm.Rune != null) && (rvm.Rune.HeroClass == HeroClass.Berserk))
                    {
                        rvm.Rune.PlayFakeRunePulse();
                    }
                }
                runesPulsed = true;
            }

            // With the defaults the pulse at 2 s comes before cleanup after 3 s; if
            // runesPulseDelay were above animationTotalTime, the timer would reset first and no
            // pulse would happen.
            if (currentAnimationTotalTime > animationTotalTime)
            {
                DestroyObjects();
                enabled = false;
                OnDeactivate();
            }
        }

        /// <summary>
        /// Destroys spawned objects and resets per-show state.
        /// </summary>
        private void DestroyObjects()
        {
            currentAnimationTotalTime = 0f; // just in case - reset time accumulator
            runesPulsed = false;
            if (animalHead != null)
            {
                Destroy(animalHead.gameObject);
                animalHead = null;
            }
            if (sparcles != null)
            {
                Destroy(sparcles.gameObject);
                sparcles = null;
            }
            if (smoke != null)
            {
                Destroy(smoke.gameObject);
                smoke = null;
            }
            if (iconLight != null)
            {
                Destroy(iconLight.gameObject);
                iconLight = null;
            }
        }
    }
}
