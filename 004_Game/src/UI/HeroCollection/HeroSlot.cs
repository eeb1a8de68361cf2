/*
 * Hero slot with a level label. Building from progress stores it in hero and shows CurrentLevel +
 * 1, so level 0 reads "1". Building from settings alone passes no progress and shows 1.
 */
using Protocol;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI.HeroCollection
{
	public class HeroSlot : BaseHeroSlot
	{
		[NonSerialized] protected Local.HeroProgress hero;
		[SerializeField] protected Text levelText;

		public Local.HeroProgress Hero
		{
			get { return hero; }
		}

		public override void Build(Game.Settings.HeroSettings hero, Local.HeroProgress localHero)
		{
			// The progress argument is dropped, so icons load without level data.
			base.Build (hero, null);
			levelText.text = "1";
		}

		public virtual void Build(Local.HeroProgress hero)
		{
			this.hero = hero;
			if (hero == null)
			{
				return;
			}

			base.Build(hero.Settings, hero);
			levelText.text = (hero.CurrentLevel + 1).ToString();
		}

	}
}
