/*
 * Shows a sword strike. OnShow builds an icon at the caster and a sword that stays hidden until
 * swordDelay; if tweenSword is set, the sword then slides to a fixed target. It also builds a
 * damage object over each affected hero, and their animations play together. The reveal, the slide
 * and the final teardown each run in their own coroutine. After animationTotalTime the containers
 * are destroyed and OnDeactivate is called.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Battle.Visual;
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityActiveSwordHitMonsterVisual : AbilityActiveIdleVisual
    {

        [SerializeField]
        protected Transform iconPrefab;
        [SerializeField]
        protected Transform swordPrefab;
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
        /// <summary>
        /// Values of 100499 or more make TweenSwordPosition leave y unchanged, and the default
        /// 100500 is such a value.
        /// </summary>
        [SerializeField]
        private float swordYOffset = 100500f;
        [SerializeField]
        private float swordTweenDelay = 0.2f;
        [SerializeField]
        private float swordTweenTime = 0.2f;
        [SerializeField]
        protected float animationTotalTime = 4f;
        [SerializeField]
        private bool tweenSword = true;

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
            Transform icon = BuildContainer(position, iconPrefab, false);
            float swordX = swordOriginalX;
            // With tweenSword the sword starts at Point.x - swordOriginalX, e.g. 2 - (-1.3) = 3.3;
            // without it, it starts at x 0. Its z is 2 more than the icon's.
            var swordPosition = new Vector3(tweenSword ? Point.x - swordX : 0, position.y, position.z + 2);
            Transform sword = BuildContainer(swordPosition, swordPrefab, false);
            // Assigning the world position again after BuildContainer pins the sword exactly at
            // swordPosition.
            sword.position = swordPosition;
            if (isEnemy)
            {
                sword.localScale = new Vector3(1, -1, 1);
            }
            SheduleObjectAnimation(sword, swordDelay);
            if (tweenSword)
            {
                // The slide starts after swordTweenDelay + swordDelay, which is 0.2 + 1.1 = 1.3 s
                // by default, so it begins after the sword appears. swordXOffset and swordYOffset
                // are absolute target coordinates, not offsets from the start.
                StartCoroutine(TweenSwordPosition(sword, swordTweenDelay + swordDelay, swordTweenTime, swordXOffset, swordYOffset));
            }

            if (AffectedHeroes != null)
            {
                var grabber = new AnimatorUtilityGrabber();
                foreach (var affectedHero in AffectedHeroes)
                {
                    if (affectedHero != null)
                    {
                        position = affectedHero.Position;
                        // Damage objects sit 5 units lower in z than depthOffset alone would put
                        // them, and are moved by targetXOffset and targetYOffset.
                        position.z += depthOffset - 5;
                        position.x += targetXOffset;
                        position.y += targetYOffset;
                        grabber.GrabAnimationsFromObject(
                            BuildContainer(position, damagePrefab, true).gameObject
                        );
                    }

                }

                grabber.PlayGrabbedAnimations(this);
            }

            StartCoroutine(DeactivateWithDelay(animationTotalTime));
        }
                

        /// <summary>
        /// Interpolates linearly from the sword's position at the end of the delay, with t capped
        /// at 1. After the loop the exact target is written, because the last frame's t can stay
        /// below 1.
        /// </summary>
        private IEnumerator TweenSwordPosition(Transform sword, float delay, float tweenTime, float targetX, float targetY)
        {

            yield return new WaitForSeconds(delay);

            float time = 0f;
            float startX = sword.position.x;
            float startY = sword.position.y;

            while(time <= tweenTime)
            {
                float t = Mathf.Min(time / tweenTime, 1f);
                Vector3 pos = sword.position;
                pos.x = startX + (targetX - startX) * t;
                if (targetY < 100499)
                {
                    pos.y = startY + (targetY - startY) * t;
                }
                sword.position = pos;
                time += Time.deltaTime;
                yield return null;
            }

            var endPos = sword.position;
            endPos.x = targetX;
            if (targetY < 100499)
            {
                endPos.y = targetY;
            }
            sword.position = endPos;
        }

        /// <summary>
        /// Hides the object now and re-enables it after delay seconds.
        /// </summary>
        private void SheduleObjectAnimation(Transform obj, float delay, bool nonUI = false)
        {
            obj.gameObject.SetActive(false);
            StartCoroutine(InvokeActionAfterDelay(delay, () =>
            {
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
