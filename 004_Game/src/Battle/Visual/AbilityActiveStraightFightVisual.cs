/*
 * During battle, clones an activation effect over the initiator in the UI layer, an effect near
 * each affected hero and one large centred effect, and plays each clone's animations with its own
 * grabber. It then deactivates after visualPlayTime seconds. Outside battle it deactivates at once
 * and creates nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Visual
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
        private float visualPlayTime = 5;

        public HeroIcon InitiatorHero { get; set; }
        public List<HeroIcon> AffectedHeroes { get; set; }

        protected override void OnShow()
        {
            if (StateManager.CurrentState == StateManager.State.Battle)
            {
                // The initiator's offset, Vector3.back, is one unit toward negative z. Affected
                // heroes use (0, -1, -1), which is one unit lower and one unit toward negative z.
                StartHeroEffect(InitiatorHero, visualActivate, Vector3.back, true);

                // AffectedHeroes must be set before showing. A null list makes this foreach throw,
                // and a null entry fails on hero.Position.
                foreach (var hero in AffectedHeroes)
                {
                    StartHeroEffect(hero, visualHeroEffect, new Vector3(0, -1, -1));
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
            // The parameter is replaced by the clone, so only the copy is moved and the serialized
            // prefab keeps its values.
            visual = Instantiate(visual);

            if (ui)
            {
                PlaceObjectInSelfUI(visual);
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
            var visual = Instantiate(visualEffect);
            PlaceObjectInSelfUI(visual, true);
            // The clone is scaled 100 in x and y and set 100 units toward negative local z after
            // UI placement.
            visual.localScale = new Vector3(100, 100, 1);
            visual.localPosition = new Vector3(0, 0, -100);
            PlayAnimation(visual);
        }

        private void PlayAnimation(Transform visual)
        {
            var grabber = new AnimatorUtilityGrabber();
            grabber.GrabAnimationsFromObject(visual.gameObject, true, 0);
            grabber.PlayGrabbedAnimations(this);
        }

        private System.Collections.IEnumerator WaitAndDeactivate()
        {
            // Only OnDeactivate runs after the wait; nothing here destroys the clones.
            yield return new WaitForSeconds(visualPlayTime);
            OnDeactivate();
        }
    }
}
