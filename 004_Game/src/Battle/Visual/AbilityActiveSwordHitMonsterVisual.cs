/*
 * Shows a sword hit on monsters. A caster icon container is built at Point, and a sword container
 * beside the caster stays hidden until swordDelay and then slides in x. Damage effects around each
 * affected hero play together through one grabber. A final coroutine destroys the containers and
 * deactivates after animationTotalTime. Every delay is counted from OnShow by coroutines started
 * on this component.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveSwordHitMonsterVisual : AbilityActiveIdleVisual
    {
        [SerializeField]
        protected Transform iconPrefab;

        [SerializeField]
        protected Transform swordPrefab;

        // Эффект урона палкой
        [SerializeField]
        protected Transform damagePrefab;

        [SerializeField]
        private float swordXOffset;

        [SerializeField]
        private float targetYOffset;

        [SerializeField]
        private float targetXOffset;

        [SerializeField]
        private float swordDelay = 1.1f;

        [SerializeField]
        private float swordOriginalX = -1.3f;

        // Задержка перед началом твина
        [SerializeField]
        private float swordTweenDelay = 0.2f;

        // Продолжительность твина
        [SerializeField]
        private float swordTweenTime = 0.2f;

        [SerializeField]
        protected float animationTotalTime = 4.0f;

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

            BuildContainer(point, iconPrefab);

            // Бьётся палкой
            var swordPosition = swordOriginalX;
            // x is Point.x minus swordOriginalX, so the default -1.3 puts the sword 1.3 units
            // right of the caster. y comes from the caster point, and z is 2 higher than the
            // depth-adjusted point.
            var swordContainerPosition = new Vector3(Point.x - swordPosition, point.y, point.z + 2);
            var swordContainer = BuildContainer(swordContainerPosition, swordPrefab);
            swordContainer.position = swordContainerPosition;

            if (isEnemy)
            {
                // Enemy casters get the sword flipped in y.
                swordContainer.localScale = new Vector3(1, -1, 1);
            }

            SheduleObjectAnimation(swordContainer, swordDelay);
            // With the defaults the sword appears at 1.1 s, and its tween starts at 1.3 s. The
            // tween moves it to world x equal to swordXOffset over swordTweenTime.
            StartCoroutine(TweenSwordPosition(swordContainer, swordDelay + swordTweenDelay, swordXOffset, swordTweenTime));

            if (AffectedHeroes != null)
            {
                var grabber = new AnimatorUtilityGrabber();

                foreach (var affectedIcon in AffectedHeroes)
                {
                    // Эффект урона вокруг героев
                    if (affectedIcon != null)
                    {
                        point = affectedIcon.Position;
                        // Damage effects sit 5 units below the depth offset in z and are shifted
                        // by targetXOffset and targetYOffset.
                        point.z += depthOffset - 5;
                        point.x += targetXOffset;
                        point.y += targetYOffset;
                        grabber.GrabAnimationsFromObject(BuildContainer(point, damagePrefab, true).gameObject);
                    }
                }

                // The grabber is played once after the loop, so every target's damage effect
                // starts together.
                grabber.PlayGrabbedAnimations(this);
            }

            StartCoroutine(DeactivateWithDelay(animationTotalTime));
        }

        private IEnumerator TweenSwordPosition(Transform sword, float delay, float originalX, float tweenTime)
        {
            yield return new WaitForSeconds(delay);
            var time = 0.0f;
            var startX = sword.position.x;

            // This is a linear slide from startX to the target. With startX 2, target 0 and
            // tweenTime 0.2, time 0.05 gives t 0.25 and x 1.5. Only x changes; y and z are read
            // back each frame.
            while (time <= tweenTime)
            {
                var t = Mathf.Min(time / tweenTime, 1);
                var pos = sword.position;
                pos.x = startX + (originalX - startX) * t;
                sword.position = pos;
                time += Time.deltaTime;

                yield return null;
            }

            // The loop exits once time passes tweenTime, usually before t reaches 1, so x is
            // snapped to the target here.
            var endPos = sword.position;
            endPos.x = originalX;
            sword.position = endPos;
        }

        private void SheduleObjectAnimation(Transform obj, float delay, bool nonUI = false)
        {
            // The object is hidden immediately so it cannot show before its delay.
            // InvokeActionAfterDelay reactivates it after delay seconds.
            obj.gameObject.SetActive(false);

            // Ставим в очередь анимацию
            StartCoroutine(InvokeActionAfterDelay(delay, () => {
                obj.gameObject.SetActive(true);
            }));
        }

        private IEnumerator DeactivateWithDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            DestroyContainers();
            OnDeactivate();
        }
    }
}
