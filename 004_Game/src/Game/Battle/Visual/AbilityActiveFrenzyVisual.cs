/*
 * Plays a short transformation effect. On show it clears any previous run, puts a pig, smoke and a
 * rocket on the caster and a pig on each other affected hero, and replays the recorded animations
 * of these objects itself. Each animated entry gets its own coroutine, which freezes its animators
 * and restarts them after the entry's delay. While the component is enabled, Update counts time;
 * once animationTotalTime passes it removes everything and calls OnDeactivate. Cancelling removes
 * everything at once.
 */
using Match3.Runes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityActiveFrenzyVisual : AbilityActiveIdleVisual
    {
        /// <summary>
        /// Elapsed time of the current run; DestroyObjects resets it, so each show starts from
        /// zero.
        /// </summary>
        protected float currentAnimationTotalTime;

        [SerializeField]
        protected float animationTotalTime = 3f;

        [SerializeField]
        Transform pigForCasterPrefab;
        [SerializeField]
        Transform pigForOtherPrefab;
        [SerializeField]
        Transform smokePrefab;
        [SerializeField]
        Transform smokeRocketPrefab;

        Transform pigForCaster;
        List<Transform> pigForOther = new List<Transform>(4);
        Transform smoke;
        Transform smokeRocket;

        public HeroIcon CasterHero { get; set; } 
        public List<HeroIcon> AffectedHeroes { get; set; } 

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void OnShow()
        {
            // Clears objects and coroutines left from a previous show before new ones are made.
            DestroyObjects();

            base.OnShow();

            // Enables Update, which disables the component again when the run ends.
            enabled = true;

            // Without a caster the effect stays at the Point already set.
            if (CasterHero != null)
                Point = CasterHero.Position;

            List<AnimatorUtility> animators = new List<AnimatorUtility>(10);
            AnimatorUtility[] anims = null;

            Vector3 containerPos = Point;
            containerPos.z += depthOffset;

            // pig for caster
            pigForCaster = Instantiate(pigForCasterPrefab);
            PlaceObjectInSelf(pigForCaster, true);
            Vector3 tempPos = containerPos;
            // The caster's pig sits one unit lower on z than the smoke and rocket at the same
            // spot.
            tempPos.z -= 1f;
            pigForCaster.position = tempPos;

            anims = pigForCaster.GetComponentsInChildren<AnimatorUtility>(true);
            animators.AddRange(anims);

            // smoke
            smoke = Instantiate(smokePrefab);
            PlaceObjectInSelf(smoke, true);
            smoke.position = containerPos;

            anims = smoke.GetComponentsInChildren<AnimatorUtility>(true);
            animators.AddRange(anims);

            // rocket
            smokeRocket = Instantiate(smokeRocketPrefab);
            PlaceObjectInSelf(smokeRocket, true);
            smokeRocket.position = containerPos;

            anims = smokeRocket.GetComponentsInChildren<AnimatorUtility>(true);
            animators.AddRange(anims);

            // affected heroes
            if (AffectedHeroes != null)
            {
                foreach (HeroIcon icon in AffectedHeroes)
                {
                    if (icon == null)
                        continue;

                    // Null entries and the caster are skipped, so the caster never gets a second
                    // pig.
                    if (icon == CasterHero)
                        continue;

                    containerPos = icon.Position;
                    containerPos.z += depthOffset - 1f;
                    Transform other = Instantiate(pigForOtherPrefab);
                    PlaceObjectInSelf(other, true);
                    other.position = containerPos;

                    pigForOther.Add(other);

                    anims = other.GetComponentsInChildren<AnimatorUtility>(true);
                    animators.AddRange(anims);
                }
            }

            // Each recorded entry is handed to its own coroutine, then the AnimatorUtility
            // component is destroyed; the coroutines keep the entries they were given.
            foreach (AnimatorUtility anim in animators)
            {
                foreach (AnimatorUtility.AnimatedObject ao in anim.AnimatedObjects)
                    StartCoroutine(PlayAnimationOfObject(ao));

                Destroy(anim);
            }
            animators.Clear();

            // Sets the global time scale back to 1; every countdown here uses scaled delta time.
            Time.timeScale = 1;
        }

        IEnumerator PlayAnimationOfObject(AnimatorUtility.AnimatedObject obj)
        {
            obj.ForEachAnimator(a => a.speed = 0);

            float delay = obj.Delay;
            // Uses >=, so even a zero delay waits one frame before the animators resume.
            while (delay >= 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            obj.ForEachAnimator(delegate (Animator a)
            {
                a.speed = 1;
                // Plays the recorded state on layer 0 only when the animator has it; otherwise the
                // animator just resumes at speed 1.
                if (a.HasState(0, obj.StateHash))
                    a.Play(obj.StateHash, 0);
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

            // Strict comparison: with the default 3 seconds, the run ends on the first frame past
            // 3.
            if (currentAnimationTotalTime > animationTotalTime)
            {
                DestroyObjects();
                enabled = false;
                OnDeactivate();
            }
        }

        void DestroyObjects()
        {
            // Stops pending animation coroutines first, so none of them touches animators that are
            // about to be destroyed.
            StopAllCoroutines();

            if (pigForCaster != null)
            {
                Destroy(pigForCaster.gameObject);
                pigForCaster = null;
            }

            foreach (Transform a in pigForOther)
                Destroy(a.gameObject);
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

            currentAnimationTotalTime = 0;
        }
    }
}
