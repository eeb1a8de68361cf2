/*
 * Holds the battle icon configuration as a scene singleton. Awake registers the instance and turns
 * the serialized arrays into lookup tables by hero class and by effect type. The Build methods
 * instantiate hero icons, or empty and locked slot placeholders, from the prefabs. Other icon
 * classes fetch effect sprites through Instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Battle.Visual
{
	public class HeroesIconsManager : Elsarex.Framework.MonoCached
	{
		/// <summary>
		/// Set in Awake and cleared in OnDestroy, so Instance is null before the manager wakes and
		/// after it is destroyed.
		/// </summary>
		private static HeroesIconsManager instance = null;

		public enum IconEffectVisualType
		{
			Empty = 0,
			ManaPositive,
			ManaNegative,
			DamagePositive,
			DamageNegative,
			Bleeding,
			Poison,
			DefencePositive,
			DefenceNegative,
			Stun,
			WarriorVulnerable,
			BerserkVulnerable,
			RangerVulnerable,
			ThiefVulnerable,
			WizardVulnerable,

			/// <summary>
			/// Count comes after the last real type.
			/// </summary>
			Count,
		}

		[System.Serializable]
		public class IconEffectVisual
		{
			public IconEffectVisualType type;
			public Sprite iconImage;
		}

		[SerializeField]
		private HeroIcon heroIconPrefab;
		[SerializeField]
		private Transform heroIconEmptySlotPrefab;
		[SerializeField]
		private Transform heroIconLockedSlotPrefab;
		[SerializeField]
		private Transform monsterIconEmptySlotPrefab;
		[SerializeField]
		private Transform monsterIconLockedSlotPrefab;
		[SerializeField]
		HeroIcon.HeroIconInfo[] iconsInfo;
		[SerializeField]
		HeroIcon.HeroIconInfo iconInfoEmptySlot;

		[SerializeField]
		IconEffectVisual[] iconEffectsVisuals;

		/// <summary>
		/// Both tables are filled in Awake, and when two entries share a class or type, the later
		/// one wins.
		/// </summary>
		Dictionary<Match3.Common.HeroClass, HeroIcon.HeroIconInfo> allIconsMap = new Dictionary<Match3.Common.HeroClass, HeroIcon.HeroIconInfo>();

		Dictionary<IconEffectVisualType, Sprite> iconEffectsImagesTable = new Dictionary<IconEffectVisualType, Sprite>();

		public HeroIcon BuildIconForHero(Hero hero, bool isEnemy)
		{
			HeroIcon.HeroIconInfo iconInfo = null;
			var icon = Instantiate<HeroIcon>(heroIconPrefab);

            if (hero != null)
            {
                icon.name = "icon" + hero.Class + "_" + hero.Info.Settings.Id;
                // An unknown class leaves the icon unbuilt, with only a warning logged.
                if (allIconsMap.TryGetValue(hero.Class, out iconInfo))
                {
                    icon.BuildFromHeroIconInfo(iconInfo, hero, isEnemy);
                }
                else
                {
                    Debug.LogWarning("No hero of class " + hero.Class + " in icons visuals list.");
                }
            }
            else
            {
                icon.name = "iconEmptySlot";
                // A null hero uses the empty slot colors.
                icon.BuildFromHeroIconInfo(iconInfoEmptySlot, null, isEnemy);
            }

			return icon;
		}

		public Transform BuildEmptySlot(bool isLockedSlot, bool isEnemy)
		{
			var offline = Session.Instance as GameOffline;
			// Only enemy slots in an offline game use monster prefabs, and every other slot uses
			// hero prefabs.
			if (isEnemy && offline != null)
			{
				var monsterIconSlotTemplate = isLockedSlot ? monsterIconLockedSlotPrefab : monsterIconEmptySlotPrefab;
                return Transform.Instantiate(monsterIconSlotTemplate);
			}

            var heroIconSlotTemplate = isLockedSlot ? heroIconLockedSlotPrefab : heroIconEmptySlotPrefab;
			return Transform.Instantiate(heroIconSlotTemplate);
		}

		public Sprite GetEffectIconByEffectIconType(IconEffectVisualType iconType)
		{
			Sprite outputSprite = null;
			// Types that are not configured return null.
			iconEffectsImagesTable.TryGetValue(iconType, out outputSprite);
			return outputSprite;
		}

		protected override void Awake()
		{
			instance = this;
			base.Awake();

			foreach (var iconInfo in iconsInfo)
			{
				allIconsMap[iconInfo.heroClass] = iconInfo;
			}

			foreach (var iconEffectInfo in iconEffectsVisuals)
			{
				iconEffectsImagesTable[iconEffectInfo.type] = iconEffectInfo.iconImage;
			}
		}

		protected virtual void OnDestroy()
		{
			instance = null;
		}

		public static HeroesIconsManager Instance
		{
			get { return instance; }
		}
	}
}
