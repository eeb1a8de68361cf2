/*
 * Fills a reward card for one hero's settings: the portrait from the hero's start image,
 * background and flag sprites from the first inspector entry whose class matches, one rarity
 * object switched on per matching rarity entry, and an experience line. A null hero leaves the
 * card untouched.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Elsarex.Framework;

using Game.Settings;
using Local;

public class HeroReward : MonoBehaviour
{
	[Serializable]
	private class HeroClassInfo
	{
		// Inspector
		public Match3.Common.HeroClass @class;
		public Sprite bg;
		public Sprite flag;
	}

	[Serializable]
	private class RarityInfo
	{
		// Inspector
		public GameObject go;
		public Game.Settings.Rarity rarity = Game.Settings.Rarity.Common;
	}


	// Inspector
	[SerializeField]
	private Image icon;

	[SerializeField]
	private Image bg;

	[SerializeField]
	private Image flag;

	[SerializeField]
	private HeroClassInfo[] classes;

	[SerializeField]
	private RarityInfo[] rarity;

	[SerializeField]
	private Text experienceText;


	// API
	public void Build(HeroSettings hero)
	{
		if (hero == null)
		{
			return;
		}

		// Icon
		if (icon != null)
		{
            icon.sprite = GameObjectsImagesUtils.LoadHeroPortrait(hero.StartImageName);
		}

		// Background and Flag
		foreach (HeroClassInfo heroClassInfo in classes)
		{
			// Only the first matching class entry is applied; if none matches, bg and flag keep
			// their current sprites.
			if (heroClassInfo.@class == hero.Class)
			{
				if (bg != null)
				{
					bg.sprite = heroClassInfo.bg;
				}

				if (flag != null)
				{
					flag.sprite = heroClassInfo.flag;
				}

				break;
			}
		}

		// Rarity
		foreach (RarityInfo rarityInfo in rarity)
		{
			rarityInfo.go.SetActive(rarityInfo.rarity == hero.Rarity);
		}

		// Experience
		HeroProgress localHero = new HeroProgress(hero, PlayerProgress.Instance);
		// Starting experience is shown as zero over the target, e.g. "0/100" for a target of 100.
		experienceText.text = string.Format("{0}/{1}", 0, localHero.TargetExp);
	}
}
