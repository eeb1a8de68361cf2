/*
 * Shows a collection slot as a hero, a locked slot or an empty slot on top of the base icon,
 * switching the avatar, lock, empty and check images and an optional flag. The check mark also
 * marks a hero as already in the squad. When check handling is on and the local hero is found in
 * the player's squad, the mark is shown, and its active state then blocks dragging through
 * IsAvailableForAttachToSquad. The three-argument BuildForHero sets whether that squad check runs,
 * and the setting stays in effect for later two-argument builds.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class HeroCollectionIcon : HeroCollectionIconBase
{
	[SerializeField]
	private Image checkImage;

	[SerializeField]
	private Image lockedImage;

	[SerializeField]
	private HeroCollectionFlag flag;

	[SerializeField]
	private Image emptyImage;

	[SerializeField]
	private Color checkedColor = Color.gray;

	private bool handleCheckedMark = true;

	public bool IsAvailableForAttachToSquad
	{
		get
		{
			// A missing check image counts as available, so an icon without one never blocks
			// dragging through this property.
			return checkImage == null || !checkImage.gameObject.activeSelf;
		}
	}

	public bool IsOpenedAndAttachedToSquad
	{
		get
		{
			return SelfHeroLocal != null && !IsAvailableForAttachToSquad;
		}
	}

	public override bool CanDrag()
	{
		return base.CanDrag() && IsAvailableForAttachToSquad;
	}

	public void BuildForHero(Local.HeroProgress hero, Game.Settings.HeroSettings baseHero, bool handleChecked)
	{
		// Stored in a field, so later calls to the two-argument overload reuse this choice until
		// it is set again.
		handleCheckedMark = handleChecked;
		BuildForHero(hero, baseHero);
	}

	public override void BuildForHero(Local.HeroProgress hero, Game.Settings.HeroSettings baseHero)
	{
		base.BuildForHero(hero, baseHero);
		// In this case the base has already called the overridden BuildEmpty, so returning keeps
		// the empty visuals from being overwritten.
		if (hero == null && baseHero == null)
		{
			return;
		}
		// Cleared first so a reused icon does not keep the mark from the hero it showed before.
		SetChecked(false);
		avatarImage.gameObject.SetActive(true);
		lockedImage.gameObject.SetActive(false);
		if (emptyImage != null)
		{
			emptyImage.gameObject.SetActive(false);
		}
		// Squad entries are compared to the local hero by reference, and null squad slots are
		// skipped first.
		if (handleCheckedMark && SelfHeroLocal != null && Local.PlayerProgress.Instance != null && Local.PlayerProgress.Instance.Squad.Heroes.Where((Local.HeroProgress i) => i != null).Any((Local.HeroProgress i) => SelfHeroLocal == i))
		{
			SetChecked(true);
			checkImage.color = Color.white;
		}
		if (flag != null)
		{
			flag.Build(baseHero);
		}
	}

	public override void BuildLocked()
	{
		base.BuildLocked();
		SetChecked(false);
		avatarImage.gameObject.SetActive(false);
		lockedImage.gameObject.SetActive(true);
		if (emptyImage != null)
		{
			emptyImage.gameObject.SetActive(false);
		}
		// Locked slots hide every rarity frame here, because the base BuildLocked only resets
		// state.
		foreach (Image image in rareFrames)
		{
			image.gameObject.SetActive(false);
		}
		if (flag != null)
		{
			flag.Build(null);
		}
	}

	public override void BuildEmpty()
	{
		base.BuildEmpty();
		SetChecked(false);
		avatarImage.gameObject.SetActive(false);
		lockedImage.gameObject.SetActive(false);
		if (emptyImage != null)
		{
			emptyImage.gameObject.SetActive(true);
		}
		if (flag != null)
		{
			flag.Build(null);
		}
	}

	public override void Clicked()
	{
		// Only a slot with neither progress nor settings opens the coming-soon window, and the
		// base is not called, so no click sound plays.
		if (SelfHeroLocal != null || SelfHero != null)
		{
			return;
		}
		UI.DialogWindows.ComingSoonDialog comingSoonDialog = UnityEngine.Object.Instantiate(AbstractSingletonBehaviour<UI.WindowPrefabs, UI.WindowPrefabs>.Instance.comingSoonHeroInfoWindow);
		comingSoonDialog.ShowComingSoonHeroInfo();
	}

	private void SetChecked(bool value)
	{
		if (checkImage != null)
		{
			checkImage.gameObject.SetActive(value);
		}
	}
}
