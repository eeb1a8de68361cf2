/*
 * Highlights a hero and then the matching runes. OnShow clears any earlier shine, spawns a new one
 * at Point and plays its animations, and a coroutine later plays an allocate animation on matching
 * runes. Update counts elapsed time and, past animationTotalTime, removes the shine, disables
 * itself and deactivates.
 */
namespace Game.Battle.Visual {
    using System.Collections;
    using Game.Common;
    using Match3.Common;
    using Match3.Runes;
    using UnityEngine;

    public class AbilityActiveRiseRatesVisual : AbilityActiveIdleVisual {
        [SerializeField]
        private Transform heroShinePrefab;
        [SerializeField]
        private float animationTotalTime = 3.0f;
        [SerializeField]
        private float runesAnimationDelay = 0.5f;

        private float currentAnimationTotalTime;

        public HeroClass RunesColors { get; set; }

        private Transform heroShine;

        protected override void OnShow() {
            // Clears a shine left from an earlier show and resets the timer before the new run
            // starts.
            this.DestroyObjects();

            base.OnShow();

            // Re-enables Update, which switches the component off at the end of each run.
            this.enabled = true;
            Vector3 position = Vector3.zero;
            
            position = this.Point;
            position.z += this.depthOffset;
            this.heroShine = Instantiate(this.heroShinePrefab);
            this.PlaceObjectInSelf(this.heroShine);
            this.heroShine.transform.position = position;

            AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();
            grabber.GrabAnimationsFromObject(this.heroShine.gameObject);
            grabber.PlayGrabbedAnimations(this, 1.0f);

            StartCoroutine(this.ShineRunesWithDelay());
        }

        private IEnumerator ShineRunesWithDelay() {
            float delay = this.runesAnimationDelay;
            while (delay > 0.0f) {
                delay -= Time.deltaTime;
                yield return null;
            }

            MultitonBehaviour<Rune, RuneVisualMultiton>.ForEach((RuneVisualMultiton rune) => {
                RuneVisual runeVisual = null;
                if (rune != null) {
                    runeVisual = rune.Rune;
                    // A rune matches when all its HeroClass flags lie inside RunesColors: with
                    // RunesColors A|B, a rune of A passes and one of A|C does not; a rune with no
                    // flags always passes.
                    if (runeVisual != null && (runeVisual.HeroClass & this.RunesColors) == runeVisual.HeroClass) {
                        runeVisual.PlayAllocateAnimation();
                    }
                }
            });
        }

        protected override void OnCancel() {
            base.OnCancel();
            this.DestroyObjects();
        }

        protected virtual void Update() {
            this.currentAnimationTotalTime += Time.deltaTime;
            if (this.currentAnimationTotalTime > this.animationTotalTime) {
                this.DestroyObjects();
                this.enabled = false;
                this.OnDeactivate();
            }
        }

        private void DestroyObjects() {
            if (this.heroShine != null) {
                Destroy(this.heroShine.gameObject);
                this.heroShine = null;
            }

            this.currentAnimationTotalTime = 0f;
        }
    }
}
