/*
 * Base for hero slot widgets. Build stores the hero settings and progress, then tints the class
 * frame and the rarity indicator. The icon setters load a sprite for that hero into heroIcon.
 * SetUpBackground clones the background prefab for the class and places it as a sibling of the
 * icon, at the same size and at the icon's index, so it is drawn behind the icon.
 */
using Elsarex.Framework;
using Match3.Common;
using Protocol;
using System;
using UI.HeroInfo;
using UnityEngine;
using UnityEngine.UI;

namespace UI.HeroCollection
{
	public abstract class BaseHeroSlot : MonoCached
	{
		[SerializeField] private SlotColorFrame colorFrame;
		[SerializeField] private Rarity rarityIndicator;
		[NonSerialized] protected Game.Settings.HeroSettings baseHero;
		[NonSerialized] protected Local.HeroProgress localHero;
		[SerializeField] protected Image heroIcon;
		[SerializeField] private ClassGameObject[] backgrounds;
		[SerializeField] private bool useAnchoredPositionForBG;
		[SerializeField] private Vector3 backgroundPosition = new Vector3(0f, -115f, 0f);

		public virtual void Build(Game.Settings.HeroSettings hero, Local.HeroProgress localHero)
		{
			// A null hero leaves the slot and its stored progress unchanged.
			if (hero == null)
			{
				return;
			}

			this.localHero = localHero;

			baseHero = hero;
			colorFrame.Build(hero.Class);
            rarityIndicator.Build(hero.Rarity);
		}

		public bool SetUpSmallIcon(Game.Settings.HeroSettings baseHero)
		{
			// The image lookup uses the localHero stored by the last Build, which may be null,
			// together with the settings passed in here.
			Sprite sprite = GameObjectsImagesUtils.LoadHeroImageByTypeAndLevel(baseHero, localHero, GameObjectsImagesUtils.HeroImageType.Icon);
			if (sprite == null)
			{
				Debug.LogError("BaseHeroSlot.SetUpSmallIcon() failed : Sprite resource not found");
				return false;
			}
			heroIcon.sprite = sprite;
			return true;
		}

		public bool SetUpFullIcon(Game.Settings.HeroSettings baseHero)
		{
			Sprite sprite = GameObjectsImagesUtils.LoadHeroImageByTypeAndLevel(baseHero, localHero, GameObjectsImagesUtils.HeroImageType.StartBattle);
			if (sprite == null)
			{
				Debug.LogError("BaseHeroSlot.SetUpFullIcon() failed : Sprite resource not found");
				return false;
			}
			heroIcon.sprite = sprite;
			return true;
		}

		public void SetUpBackground(HeroClass @class)
		{
			GameObject bg = GetBackground(@class);
			var bgTransform = bg.transform;
			var iconTransform = heroIcon.rectTransform;

			bgTransform.SetParent(iconTransform.parent, false);
			// With useAnchoredPositionForBG the icon's anchored position is copied; otherwise the
			// serialized offset is used, (0, -115, 0) by default.
			bgTransform.localPosition = useAnchoredPositionForBG ? IconAnchoredPosition : backgroundPosition;

			(bgTransform as RectTransform).sizeDelta = iconTransform.sizeDelta;
			bgTransform.localScale = Vector3.one;
			bgTransform.SetSiblingIndex(iconTransform.GetSiblingIndex());
		}

		protected GameObject GetBackground(HeroClass @class)
		{
			foreach (var item in backgrounds)
			{
				if (item.Class == @class)
				{
					// The first entry matching the class wins, and every call returns a new clone.
					return Instantiate(item.gameObject);
				}
			}
			return null;
		}

		private Vector3 IconAnchoredPosition
		{
			get { return heroIcon.rectTransform.anchoredPosition; }
		}
	}
}
