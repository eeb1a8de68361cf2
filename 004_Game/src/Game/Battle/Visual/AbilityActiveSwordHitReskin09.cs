/*
 * Shows a sword strike with staged damage lines. OnShow builds an icon glow, optionally turned
 * toward the world origin, and a sword; both stay hidden until their delays, and the sword's x
 * slides toward swordOriginalX. For every affected hero it instantiates a damage structure whose
 * named children appear one after another. Every reveal goes through SheduleObjectAnimation, which
 * subtracts delaysOffset from its delay. After animationTotalTime, the containers and the
 * separately instantiated structures are destroyed and OnDeactivate is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Battle.Visual;
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityActiveSwordHitReskin09 : AbilityActiveIdleVisual
    {
        [Header("Prefabs")]
        [SerializeField]
        protected Transform iconGlowPrefab;
        [SerializeField]
        protected Transform swordPrefab;
        [SerializeField]
        protected Transform damageStructurePrefab;

        /// <summary>
        /// Each entry times one child line of a damage structure. Entry 0 controls the child named
        /// "line", and each entry i above 0 controls "line i".
        /// </summary>
        [SerializeField]
        private float[] damageLineDelays;
        [SerializeField]
        private float damageRaysDelay;
        [SerializeField]
        private float delayBeforeDamage;
        [SerializeField]
        private float raysOffset;

        [Header("Misc")]
        [SerializeField]
        private bool rotateIconTowards;
        [SerializeField]
        private float initialZRotation;

        [Header("Delays")]
        [SerializeField]
        private float iconGlowDelay = 0.2f;
        [SerializeField]
        private float swordDelay = 0.2f;
        [SerializeField]
        private float swordTweenDelay = 0.2f;
        [SerializeField]
        private float swordTweenTime = 0.2f;
        [SerializeField]
        private float delaysOffset = -0.2f;
        [SerializeField]
        protected float animationTotalTime = 4f;

        [Header("Offsets")]
        [SerializeField]
        private float swordOriginalX = -1.3f;
        [SerializeField]
        private bool tweenSword = true;
        [SerializeField]
        private bool turnSwordOfEnemy = true;

        /// <summary>
        /// Damage structures are made with Instantiate rather than BuildContainer, so this list
        /// tracks them for DeactivateWithDelay to destroy itself.
        /// </summary>
        private List<Transform> damageStructures = new List<Transform>();

        public HeroIcon CasterHero { get; set; }
        public List<HeroIcon> AffectedHeroes { get; set; }

        protected override void OnShow()
        {
            base.OnShow();

            if (CasterHero != null)
            {
                Point = PositionOfHeroIcon(CasterHero);
            }

            Vector3 position = Point;
            position.z += depthOffset;
            // When rotateIconTowards is set, the glow is turned from the caster point toward the
            // world origin.
            var iconGlowRotation = rotateIconTowards ? GetRotationToPosition(position, Vector3.zero) : Quaternion.identity;
            var iconGlow = BuildContainerBase(position, iconGlowPrefab, iconGlowRotation, false);
            SheduleObjectAnimation(iconGlow, iconGlowDelay);
            // Without tweenSword the sword is placed at the origin. With it, the sword sits at the
            // caster point, two units further in z than the icon.
            var swordPosition = tweenSword ? new Vector3(Point.x, Point.y, position.z + 2) : Vector3.zero;
            Transform sword = BuildContainer(swordPosition, swordPrefab, false);
            sword.position = swordPosition;
            if (isEnemy && turnSwordOfEnemy)
            {
                sword.localScale = new Vector3(1, -1, 1);
            }
            SheduleObjectAnimation(sword, swordDelay);
            if (tweenSword)
            {
                // The slide waits swordTweenDelay + swordDelay, 0.4 s by default, without the
                // delaysOffset shift. That matches the sword's reveal at 0.2 - (-0.2) = 0.4 s.
                StartCoroutine(TweenSwordPosition(sword, swordTweenDelay + swordDelay, swordOriginalX, swordTweenTime));
            }

            if (AffectedHeroes != null)
            {
                foreach (var affectedHero in AffectedHeroes)
                {
                    if (affectedHero != null)
                    {
                        position = affectedHero.Position;
                        position.y += raysOffset;
                        position.z += depthOffset;
                        var damageStructure = Instantiate(damageStructurePrefab);
                        PlaceObjectInSelf(damageStructure, false);
                        damageStructure.position = position;
                        for (var lineIndex = 0; lineIndex < damageLineDelays.Length; lineIndex++)
                        {
                            var postfix = lineIndex == 0 ? string.Empty : " " + lineIndex;
                            var line = damageStructure.Find("line" + postfix);
                            SheduleObjectAnimation(line, damageLineDelays[lineIndex] + delayBeforeDamage);
                        }

                        // Finds the rays child by this exact name and reveals it after
                        // damageRaysDelay + delayBeforeDamage, shifted by delaysOffset like the
                        // lines.
                        var rays = damageStructure.Find("danagRays");
                        SheduleObjectAnimation(rays, damageRaysDelay + delayBeforeDamage);
                        damageStructures.Add(damageStructure);
                    }
                }
            }

            StartCoroutine(DeactivateWithDelay(animationTotalTime));

        }

        /// <summary>
        /// Builds a look rotation along the x/y direction from pos to EndPoint, using pos.z as the
        /// z component. It keeps only the resulting z angle and adds initialZRotation.
        /// </summary>
        private Quaternion GetRotationToPosition(Vector3 pos, Vector3 EndPoint)
        {
            var delta = EndPoint - pos;
            delta = new Vector3(delta.x, delta.y, pos.z);
            Vector3 eulerAngles = Quaternion.LookRotation(delta, -Vector3.forward).eulerAngles;
            eulerAngles.x = 0;
            eulerAngles.y = 0;
            eulerAngles.z += initialZRotation;
            return Quaternion.Euler(eulerAngles);
        }

        /// <summary>
        /// Moves only x, linearly from where the sword sits after the delay toward originalX, with
        /// t capped at 1.
        /// </summary>
        private IEnumerator TweenSwordPosition(Transform sword, float delay, float originalX, float tweenTime)
        {

            yield return new WaitForSeconds(delay);

            float time = 0f;
            float startX = sword.position.x;

            while (time <= tweenTime)
            {
                float t = Mathf.Min(time / tweenTime, 1f);
                Vector3 pos = sword.position;
                pos.x = startX + (originalX - startX) * t;
                sword.position = pos;
                time += Time.deltaTime;
                yield return null;
            }
        }

        /// <summary>
        /// Subtracts delaysOffset from the delay, so the default of -0.2 makes every reveal 0.2 s
        /// later than the delay passed in.
        /// </summary>
        private void SheduleObjectAnimation(Transform obj, float delay, bool nonUI = false)
        {
            obj.gameObject.SetActive(false);
            StartCoroutine(InvokeWithDelay(delay - delaysOffset, () =>
            {
                obj.gameObject.SetActive(true);
            }));
        }

        /// <summary>
        /// A null action only waits and does nothing.
        /// </summary>
        private IEnumerator InvokeWithDelay(float delay, Action invokable)
        {
            yield return new WaitForSeconds(delay);
            if (invokable != null)
            {
                invokable();
            }
        }

        /// <summary>
        /// Destroys the damage structures after the containers and clears the list before
        /// OnDeactivate.
        /// </summary>
        private IEnumerator DeactivateWithDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            DestroyContainers();
            foreach (var damageStructure in damageStructures)
            {
                Destroy(damageStructure.gameObject);
            }
            damageStructures.Clear();
            OnDeactivate();
        }

    }
}
