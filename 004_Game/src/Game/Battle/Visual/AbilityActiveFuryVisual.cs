/*
 * Shows a rising animal head with sparkles, smoke and an icon light at Point. A coroutine waits
 * animalHeadTranslateDelay, then moves the head vertically along animalHeadTranslateCurve,
 * downward for an enemy. Update runs a shared timer. At runesPulseDelay each rune visual whose
 * rune is of the Berserk class pulses once. After animationTotalTime the four objects are
 * destroyed and OnDeactivate is called.
 */
using Match3.Runes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityActiveFuryVisual : AbilityActiveIdleVisual
    {
        [SerializeField]
        protected float animalHeadTranslateHeight = 1;
        [SerializeField]
        protected float animalHeadTranslateTime = 1.15f;
        [SerializeField]
        protected float animalHeadTranslateDelay = 1f;
        [SerializeField]
        protected float animationTotalTime = 3.00f;
        [SerializeField]
        protected float runesPulseDelay = 2;

        protected float currentAnimationTotalTime;

        [SerializeField]
        protected Transform animalHeadPrefab;
        [SerializeField]
        protected Transform sparclesPrefab;
        [SerializeField]
        protected Transform smokePrefab;
        [SerializeField]
        protected Transform iconLightPrefab;

        [SerializeField]
        protected AnimationCurve animalHeadTranslateCurve;

        protected Transform animalHead;
        protected Transform sparcles;
        protected Transform smoke;
        protected Transform iconLight;

        /// <summary>
        /// Limits the rune pulse to one per run; DestroyObjects resets it together with the timer.
        /// </summary>
        protected bool runesPulsed = false;

        protected override void OnShow()
        {
            // Removes objects from an earlier show and resets the timer and pulse flag.
            DestroyObjects();

            base.OnShow();
            enabled = true;

            Vector3 containerPos = Point;
            containerPos.z += depthOffset;

            animalHead = Instantiate(animalHeadPrefab);
            sparcles = Instantiate(sparclesPrefab);
            smoke = Instantiate(smokePrefab);
            iconLight = Instantiate(iconLightPrefab);

            PlaceObjectInSelf(animalHead, true);
            PlaceObjectInSelf(sparcles, true);
            PlaceObjectInSelf(smoke, true);
            PlaceObjectInSelf(iconLight, true);

            animalHead.position = containerPos;
            sparcles.position = containerPos;
            smoke.position = containerPos;
            iconLight.position = containerPos;

            StartCoroutine(PlayAnimalHeadAnimation());
        }

        IEnumerator PlayAnimalHeadAnimation()
        {
            float time = animalHeadTranslateDelay;
            while (time > 0f)
            {
                time -= Time.deltaTime;
                yield return null;
            }

            Vector3 startPos = animalHead.position;
            time = animalHeadTranslateTime;
            float elapsed = 0f;
            while (elapsed <= time)
            {
                elapsed += Time.deltaTime;
                // Progress runs from 0 to 1 and is clamped, so the last frame lands exactly on the
                // curve's end even when elapsed overshoots. With a linear curve, the default 1.15
                // seconds and height 1, the head is 0.5 units up after 0.575 seconds.
                float t = elapsed / time;

                if (t > 1f)
                    t = 1f;

                // Without a curve the motion is linear.
                if (animalHeadTranslateCurve != null)
                    t = animalHeadTranslateCurve.Evaluate(t);
                // Negating the eased value sends an enemy's head down instead of up.
                if (isEnemy)
                    t = -t;

                // Each frame works from the position taken after the delay, so offsets don't pile
                // up from frame to frame.
                Vector3 pos = startPos;
                pos.y += (animalHeadTranslateHeight * t);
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

            // With the defaults the pulse comes at 2 seconds, before the end at 3. A
            // runesPulseDelay past animationTotalTime means no pulse at all.
            if (!runesPulsed && currentAnimationTotalTime >= runesPulseDelay)
            {
                foreach (RuneVisualMultiton visual in RuneVisualMultiton.AllInstances)
                {
                    // Visuals without a rune are skipped.
                    if (visual.Rune != null)
                        if (visual.Rune.HeroClass == Match3.Common.HeroClass.Berserk)
                            visual.Rune.PlayFakeRunePulse();
                }

                runesPulsed = true;
            }

            if (currentAnimationTotalTime > animationTotalTime)
            {
                DestroyObjects();
                enabled = false;
                OnDeactivate();
            }
        }

        void DestroyObjects()
        {
            currentAnimationTotalTime = 0;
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
