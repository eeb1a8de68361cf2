/*
 * Shows a window for a newly received hero: a portrait built from the hero's settings, a localized
 * description from the caller's key and a button label from a serialized key. When the window
 * closes, it opens the collected-heroes window for that hero.
 */
using Game.Settings;
using UI.DialogWindows;
using UnityEngine;
using UnityEngine.UI;

namespace UI.DialogWindows
{
	public class RewardHero : SimpleWindow
	{
		public RewardHero()
		{
		}

		public RewardHero Show(HeroSettings hero, string tagText)
		{
			// The hero is stored before the null check, so a null hero also clears it and Close
			// then opens nothing. Returning null lets the caller see that nothing was shown.
			this.hero = hero;
			if (hero == null)
			{
				return null;
			}
			this.portreit.Build(hero);
			Localization.Localizer.LocalizeAndShow(this.windowDescription, tagText, new object[0]);
			Localization.Localizer.LocalizeAndShow(this.windowButton, this.localizationButton, new object[0]);
			return this;
		}

		/// <summary>
		/// The base close runs first, and only after it does a non-null hero open
		/// HeroesSetCollectedWindow.
		/// </summary>
		public override void Close()
		{
			base.Close();
			if (this.hero != null)
			{
				HeroesSetCollectedWindow.Show(this.hero);
			}
		}

		[SerializeField]
		private HeroReward portreit;

		[SerializeField]
		private Text windowDescription;

		[SerializeField]
		private Text windowButton;

		[SerializeField]
		private string localizationButton = string.Empty;

		private HeroSettings hero;
	}
}
