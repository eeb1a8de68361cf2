/*
 * Drives the look of an ordinary rune: it idles after spawning, and later either plays a destroy
 * animation in place or slides into a newly made bonus rune. Both exit paths pick a random active
 * hero of the rune's class, send an energy icon to that hero when the classes match, and fly an
 * icon carrying that hero's entry in Mana, or 0. Destroying returns the object to the pool, while
 * the merge path only hides the body.
 */
namespace Game.Battle.Visual
{
    using System.Collections;
    using System.Collections.Generic;
    using Match3.Common;
    using Match3.Field;
    using Match3.Runes;
    using UnityEngine;

    public class RuneBaseVisual : RuneVisual
    {
        protected override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// Idle is started on every animator and particles are stopped before the freeze coroutine
        /// begins, so the animators are later disabled on the idle pose. The coroutine is started
        /// through Coroutiner rather than this component's StartCoroutine.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            this.RefreshAnimatorsAndParticlesList();
            this.PlayAnimationOfTypeForAllAnimators(RuneAnimationType.Idle);
            this.StopAllParticles();
            Coroutiner.StartCoroutine(this.DisableAnimators());
        }

        /// <summary>
        /// Waits until the shared AnimationsQueue reports all animations done, then one more frame,
        /// then turns off every animator that still exists.
        /// </summary>
        private IEnumerator DisableAnimators()
        {
            while (!SingletonMonoBehaviour<AnimationsQueue>.Instance.AnimationsDone)
            {
                yield return null;
            }
            yield return null;

            foreach (var a in this.allAnimators)
            {
                if (a != null)
                {
                    a.enabled = false;
                }
            }
        }

        protected override void PlayDestroyInternal(object destroyer, int distanceFromCenter)
        {
            this.StartCoroutine(this.DestroyAnimation(destroyer, distanceFromCenter));
        }

        protected IEnumerator DestroyAnimation(object destroyer, int distanceFromCenter)
        {
            var settings = RuneAnimationSettings.GetBaseDestroySettingsByDestroyer(destroyer);

            var hero = this.RandomActiveHeroForSelfRuneClass();
            if (hero != null && hero.Class == this.@class)
            {
                HeroesSquadUI.EnergyIconFlyToHero(hero);
            }
            
            // Counting Time.deltaTime down by hand makes the wait follow scaled game time; the
            // destroy clip and particles start only after it, with the lists refreshed first.
            var delay = this.GetPreDestroyDuration(destroyer, distanceFromCenter);

            while (delay > 0f)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            this.RefreshAnimatorsAndParticlesList();
            this.PlayAnimationOfTypeForAllAnimators(settings.DestroyAnimationType);
            this.PlayAllParticles();

            var anims = new AnimationBatch();

            // The batch holds the wait that ends in ReturnToPool; the loop below yields one frame
            // at a time while the batch's Update enumerator can still advance.
            anims.Add(this.WaitDestroyAnimation(destroyer, distanceFromCenter));
            PlayFlyIconToPoint(runeNull, this.GetDelayBeforeIconFlyOnDestroy(destroyer, distanceFromCenter), hero, Mana != null && Mana.ContainsKey(hero) ? Mana[hero] : 0);

            while (anims.Update().MoveNext())
            {
                yield return null;
            }
        }


        /// <summary>
        /// Uses GetDestroyDurationVisual, not GetDestroyDuration, to decide how long the rune stays
        /// before it is recycled to the pool instead of destroyed.
        /// </summary>
        protected IEnumerator WaitDestroyAnimation(object destroyer, int distanceFromCenter)
        {
            var delay = this.GetDestroyDurationVisual(destroyer, distanceFromCenter);

            while (delay > 0f)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            this.ReturnToPool();
        }

        public void PlayMergeToBonus(Vector2 bonusRune, object mergeToRune, Match3.Mechanics.CombinationType matchType)
        {
            this.StartCoroutine(MergeToBonusAnimation(bonusRune, mergeToRune, matchType));
        }

        /// <summary>
        /// Unlike the destroy path, the animation starts at once, the icon uses distance 0, and the
        /// rune is never returned to the pool; its body is only scaled to zero at the end.
        /// </summary>
        protected IEnumerator MergeToBonusAnimation(Vector2 bonusRune, object mergeToRune, Match3.Mechanics.CombinationType matchType)
        {
            var settings = RuneAnimationSettings.GetBaseDestroySettingsByDestroyer(mergeToRune);

            this.PlayAnimationOfTypeForAllAnimators(RuneAnimationType.CreateBonusAndMerge);
            this.PlayAllParticles();

            var hero = this.RandomActiveHeroForSelfRuneClass();
            if (hero != null && hero.Class == this.@class)
            {
                HeroesSquadUI.EnergyIconFlyToHero(hero);
            }
            PlayFlyIconToPoint(runeNull, this.GetDelayBeforeIconFlyOnDestroy(mergeToRune, 0), hero, Mana != null && Mana.ContainsKey(hero) ? Mana[hero] : 0);

            // Shifts the rune 2 units along its local z; startPosition is read after this, so the
            // per-frame z below adds another 2 plus 0.1 per unit of distance.
            this.transform.Translate(0, 0, 2);

            var delay = settings.MoveToCenterDelay;
            while (delay > 0f)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            var startPosition = this.transform.position;
            var time = 0f;
            var animTime = this.GetDestroyDurationVisual(mergeToRune, 0);
            var dist = (new Vector2(startPosition.x, startPosition.y) - bonusRune).magnitude;
            while (time <= animTime)
            {
                var needBreak = false;
                // Time grows by MoveToCenterSpeed times the frame time and is clamped to animTime
                // on the last step, so the final frame lands exactly on the bonus position.
                // Example: animTime 0.5 with speed 2 ends after about 0.25 s, and a start 3 units
                // from the bonus sits 2.3 above its start z during the slide.
                time += Time.deltaTime * settings.MoveToCenterSpeed;

                if (time > animTime)
                {
                    time = animTime;
                    needBreak = true;
                }

                var pos = Vector3.zero;
                var t = settings.MoveToCenterCurve.Evaluate(time / animTime);
                pos.x = startPosition.x + (bonusRune.x - startPosition.x) * t;
                pos.y = startPosition.y + (bonusRune.y - startPosition.y) * t;
                pos.z = startPosition.z + 0.1f * dist + 2f;
                this.transform.position = pos;

                if (needBreak)
                {
                    break;
                }

                yield return null;
            }

            runeBody.localScale = Vector3.zero;

            // Only a Super combination holds the coroutine for WaitForDestoyAfterMove after the
            // body is hidden.
            if (matchType == Match3.Mechanics.CombinationType.Super)
            {
                delay = settings.WaitForDestoyAfterMove;
                while (delay > 0f)
                {
                    delay -= Time.deltaTime;
                    yield return null;
                }
            }
        }
    }
}
