/*
 * Plays a short team visual during battle. OnShow builds an effect on the initiator's icon through
 * the UI placement, one at each affected hero, and a large centred effect, then plays each one's
 * animations. It calls OnDeactivate after visualPlayTime. Outside the Battle state it deactivates
 * at once without building anything.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Battle.Visual;
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityActiveStraightFightVisual : AbilityActiveIdleVisual
    {
        [SerializeField]
        private Transform visualActivate;
        [SerializeField]
        private Transform visualEffect;
        [SerializeField]
        private Transform visualHeroEffect;

        [SerializeField]
        private float visualPlayTime = 5f;

        public HeroIcon InitiatorHero { get; set; }
        public List<HeroIcon> AffectedHeroes { get; set; }

        protected override void OnShow()
        {
            if (StateManager.CurrentState == StateManager.State.Battle)
            {
                // The initiator's effect is offset by Vector3.back. Each affected hero's effect is
                // offset by (0,-1,-1), one unit lower as well as one unit back.
                StartHeroEffect(InitiatorHero, visualActivate, Vector3.back, true);

                foreach (var heroIcon in AffectedHeroes)
                {
                    StartHeroEffect(heroIcon, visualHeroEffect, new Vector3(0, -1, -1));
                }

                StartEffect();
                
                StartCoroutine(WaitAndDeactivate());
            }
            else
            {
                OnDeactivate();
            }
        }

        private void StartHeroEffect(HeroIcon hero, Transform visual, Vector3 offset, bool ui = false)
        {
            // visual is rebound to the new clone, so the prefab passed in is never moved or
            // animated.
            visual = Instantiate(visual);
            

            // In both branches the world position ends up as the hero's position plus offset. The
            // UI branch places the object first and then positions it; the other branch positions
            // it first.
            if (ui)
            {
                PlaceObjectInSelfUI(visual, false);
                visual.position = hero.Position + offset;
            }
            else
            {
                visual.position = hero.Position + offset;
                PlaceObjectInSelf(visual, true);
            }
            

            PlayAnimation(visual);
        }

        private void StartEffect()
        {
            var entity = Instantiate(visualEffect);
            PlaceObjectInSelfUI(entity, true);
            // Scales the effect by 100 in x and y and sets it at local z -100 under the UI
            // placement.
            entity.localScale = new Vector3(100, 100, 1);
            entity.localPosition = new Vector3(0, 0, -100);

            PlayAnimation(entity);
        }
        
        private void PlayAnimation(Transform visual)
        {
            // Each object gets a fresh grabber, and its animations are played on this component.
            var grabber = new AnimatorUtilityGrabber();
            grabber.GrabAnimationsFromObject(visual.gameObject);
            grabber.PlayGrabbedAnimations(this);
        }

        private IEnumerator WaitAndDeactivate()
        {
            yield return new WaitForSeconds(visualPlayTime);

            OnDeactivate();
        }
    }
}
