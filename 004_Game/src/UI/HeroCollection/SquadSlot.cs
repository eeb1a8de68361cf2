/*
 * Squad slot with three looks: a hero panel with a full portrait and experience bar, an empty
 * panel, or an empty panel with lock overlays. Build always hides the lock overlays first, then
 * picks the hero or empty look by whether progress was given. BuildLocked only turns panels on or
 * off. Unlock hides the overlays, plays particles for 3 s, then removes them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI.HeroCollection
{
	public class SquadSlot : HeroSlot
	{
		[SerializeField] private RectTransform heroPanel;
		[SerializeField] private RectTransform noHeroPanel;
		[SerializeField] private RectTransform lockedBackground;
		[SerializeField] private RectTransform lockPanel;
		[SerializeField] private GameObject unlockParticesPrefab;
		[SerializeField] protected Slider progressBar;

        private static readonly Vector2 FRAME_SIZE = new Vector2(190f, 300f);

	    public override void Build(Local.HeroProgress localHero)
		{
			base.Build(localHero);
			lockedBackground.gameObject.SetActive(false);
			lockPanel.gameObject.SetActive(false);

			if (localHero == null)
			{
				heroPanel.gameObject.SetActive(false);
				noHeroPanel.gameObject.SetActive(true);
				return;
			}

			heroPanel.gameObject.SetActive(true);
			noHeroPanel.gameObject.SetActive(false);

		    // hero was set by the base Build, so it is localHero. The portrait is fitted to
		    // 190×300 only when its sprite loaded.
		    if (SetUpFullIcon(hero.Settings))
		    {
		        UIHelper.FitImageToSize(heroIcon, FRAME_SIZE);
		    }

            // Empty slots return before this line, so the slider keeps its previous value.
            progressBar.value = hero.NormalizedExpirience;
		}

		public virtual void BuildLocked()
		{
			heroPanel.gameObject.SetActive(false);
			noHeroPanel.gameObject.SetActive(true);
			lockedBackground.gameObject.SetActive(true);
			lockPanel.gameObject.SetActive(true);
		}

		protected virtual IEnumerator Unlock()
		{
			lockedBackground.gameObject.SetActive(false);
			lockPanel.gameObject.SetActive(false);
			GameObject animation = UIHelper.CreateAligned(unlockParticesPrefab, transform);
			yield return new WaitForSeconds(3f);
			Destroy (animation);
		}
	}
}
