/*
 * Reward icon that shows level "1" for heroes without progress and can mark a reward with a check
 * mark and a grey avatar. Its one-argument BuildForHero needs non-null progress and sets only the
 * hero, avatar, level and unique state. It skips the base's frame reset, fading, animator,
 * evolution indicator and bank subscription.
 */
using Game.Settings;
using UI.DialogWindows;
using UnityEngine;
using UnityEngine.UI;

public class HeroCollectionIconReward : HeroCollectionIconBase
{
	[SerializeField]
	private GameObject checkMark;

	public override void BuildForHero(Local.HeroProgress hero, HeroSettings baseHero)
	{
		// Set before the base call because the base's SetLevelText reads it.
		DefaultHeroLevel = "1";
		base.BuildForHero(hero, baseHero);
	}

	public void Build(Local.HeroProgress hero, HeroSettings baseHero, bool isChecked)
	{
		BuildForHero(hero, baseHero);
		if (checkMark != null)
		{
			checkMark.SetActive(isChecked);
			// The grey tint is applied only when a check mark exists and the reward is checked.
			if (isChecked && avatarImage != null)
			{
				((Graphic)avatarImage).color = Color.gray;
			}
		}
	}

	public void BuildForHero(Local.HeroProgress hero)
	{
		HeroSettings baseHeroForOpening = hero.Settings;
		SelfHero = hero.Settings;
		SelfHeroLocal = hero;
		Sprite sprite = GameObjectsImagesUtils.LoadHeroImageByTypeAndLevel(baseHeroForOpening, hero, GameObjectsImagesUtils.HeroImageType.Icon, false);
		avatarImage.sprite = sprite;
		levelText.text = (hero.CurrentLevel + 1).ToString();
		UpdateUniqueState();
	}
}
