/*
 * Shows a sword hit in timed parts. A glow appears on the caster, and a sword container appears
 * and slides to world x 0. For each affected hero a damage structure shows optional rays and three
 * lines on their own delays. Each part is hidden at once and shown later by
 * SheduleObjectAnimation, which shifts its delay by delaysOffset. After animationTotalTime the
 * containers and damage structures are destroyed and the visual deactivates.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveSwordHitVisual : AbilityActiveIdleVisual
    {
        [SerializeField]
        protected Transform iconGlowPrefab;

        // Эффект свечения палки
        [SerializeField]
        protected Transform swordPrefab;

        // Эффект урона палкой
        [SerializeField]
        protected Transform damageLinePrefab;

        // Дополнительный эффект урона палкой (лучики)
        [SerializeField]
        protected Transform damageRaysPrefab;

        // Дополнительный эффект урона палкой (структуры)
        [SerializeField]
        protected Transform damageStructurePrefab;

        /// <summary>
        /// Indices 0 to 2 are read, one per line_ child. Fewer than three entries makes OnShow
        /// throw IndexOutOfRangeException.
        /// </summary>
        [SerializeField]
        private float[] damageLineDelays;

        [SerializeField]
        private float damageRaysDelay;

        [SerializeField]
        private float iconGlowDelay = 0.2f;

        [SerializeField]
        private float delayBeforeDamage;

        // Задержка на палке-молнии перед началом твина
        [SerializeField]
        private float swordDelay = 0.2f;

        [SerializeField]
        private float swordOriginalX = -1.3f;

        // Задержка перед началом твина
        [SerializeField]
        private float swordTweenDelay = 0.2f;

        // Продолжительность твина
        [SerializeField]
        private float swordTweenTime = 0.2f;

        /// <summary>
        /// This value is subtracted from every scheduled delay, so the default -0.2 shows each part
        /// 0.2 s later.
        /// </summary>
        [SerializeField]
        private float delaysOffset = -0.2f;

        [SerializeField]
        protected float animationTotalTime = 4.0f;

        /// <summary>
        /// Damage structures are made with Instantiate rather than BuildContainer. They are tracked
        /// here, and DeactivateWithDelay destroys them itself.
        /// </summary>
        private List<Transform> damageStructures = new List<Transform>();

        public HeroIcon CasterHero { get; set; }
        public List<HeroIcon> AffectedHeroes { get; set; }

        protected override void OnShow()
        {
            base.OnShow();

            if (CasterHero != null)
            {
                Point = AbilityVisual.PositionOfHeroIcon(CasterHero);
            }

            var point = Point;
            point.z += depthOffset;

            // Свечение Героя-Кастера палки
            SheduleObjectAnimation(BuildContainer(point, iconGlowPrefab), iconGlowDelay);

            // Палка-молния
            var swordPosition = swordOriginalX;
            // x is Point.x minus swordOriginalX, which is 1.3 right of the caster by default. y is
            // fixed at 0, and z is 2 higher than the depth-adjusted point.
            var swordContainerPosition = new Vector3(Point.x - swordPosition, 0, point.z + 2);
            var swordContainer = BuildContainer(swordContainerPosition, swordPrefab);
            swordContainer.position = swordContainerPosition;

            if (isEnemy)
            {
                swordContainer.localScale = new Vector3(1, -1, 1);
            }

            SheduleObjectAnimation(swordContainer, swordDelay);
            // With the defaults the sword shows at 0.2 - (-0.2) = 0.4 s. The tween to world x 0
            // also starts at 0.2 + 0.2 = 0.4 s, because the tween delay does not pass through
            // delaysOffset.
            StartCoroutine(TweenSwordPosition(swordContainer, swordTweenDelay + swordDelay, 0, swordTweenTime));

            if (AffectedHeroes != null)
            {
                foreach (var affectedIcon in AffectedHeroes)
                {
                    if (affectedIcon != null)
                    {
                        // Эффект урона вокруг героев
                        point = affectedIcon.Position;
                        // The structure sits half a unit below the hero.
                        point.y += -0.5f;
                        point.z += depthOffset;

                        var damageStructure = Instantiate(damageStructurePrefab);
                        PlaceObjectInSelf(damageStructure);
                        damageStructure.position = point;

                        // The prefab needs a child named rays. Without one, FindChild yields null
                        // and the transform access throws.
                        var damageRaysContainer = damageStructure.FindChild("rays").transform;

                        if (damageRaysPrefab != null)
                        {
                            var damageRays = Instantiate(damageRaysPrefab);
                            // Passing false keeps the clone's local transform values, so it lands
                            // relative to the rays child.
                            damageRays.SetParent(damageRaysContainer, false);
                            SheduleObjectAnimation(damageRays, damageRaysDelay);
                        }

                        // The three lines go under children line_0 to line_2. For example,
                        // damageLineDelays {0, 0.1, 0.2}, delayBeforeDamage 0.5 and the default
                        // offset show them at 0.7, 0.8 and 0.9 s.
                        for (int i = 0; i < 3; i++)
                        {
                            var containerName = "line_" + i;
                            var damageLinesContainer = damageStructure.FindChild(containerName);

                            var damageLine = Instantiate(damageLinePrefab);
                            damageLine.SetParent(damageLinesContainer, false);
                            SheduleObjectAnimation(damageLine, damageLineDelays[i] + delayBeforeDamage);
                        }

                        damageStructures.Add(damageStructure);
                    }
                }
            }

            StartCoroutine(DeactivateWithDelay(animationTotalTime));
        }

        private IEnumerator TweenSwordPosition(Transform sword, float delay, float originalX, float tweenTime)
        {
            yield return new WaitForSeconds(delay);
            var time = 0.0f;
            var startX = sword.position.x;

            while (time <= tweenTime)
            {
                var t = Mathf.Min(time / tweenTime, 1);
                var pos = sword.position;
                pos.x = startX + (originalX - startX) * t;
                sword.position = pos;
                time += Time.deltaTime;

                yield return null;
            }

            var endPos = sword.position;
            endPos.x = originalX;
            sword.position = endPos;
        }

        private void SheduleObjectAnimation(Transform obj, float delay, bool nonUI = false)
        {
            obj.gameObject.SetActive(false);

            // По таймеру ставим в очередь анимацию сработки и взрыва
            StartCoroutine(InvokeWithDelay(delay - delaysOffset, () => {
                obj.gameObject.SetActive(true);
            }));
        }

        private IEnumerator InvokeWithDelay(float delay, System.Action invokable)
        {
            yield return new WaitForSeconds(delay);

            // A null action just ends the wait.
            if (invokable != null)
            {
                invokable();
            }
        }

        private IEnumerator DeactivateWithDelay(float delay)
        {
            yield return new WaitForSeconds(delay);

            DestroyContainers();

            // The structures are destroyed and the list cleared, so a later show starts from an
            // empty list.
            foreach (var i in damageStructures)
                Destroy(i.gameObject);

            damageStructures.Clear();

            OnDeactivate();
        }
    }
}
