/*
 * Scene-wide singleton that builds hero portraits and slot placeholders and supplies effect-icon
 * sprites. Awake registers the instance and turns the serialized arrays into dictionaries, one
 * from class to info and one from effect type to sprite. BuildIconForHero and
 * GetEffectIconByEffectIconType therefore need Awake to have run first. OnDestroy clears the
 * static reference.
 */
using UnityEngine;
using Elsarex.Framework;

using System.Collections.Generic;

namespace Battle.Visual
{
    using Backgrounds;

    using Base;

    using HeroSelect.Presenter;

    using Match3.Mechanics.Common;

    public class HeroesIconsManager : MonoCached
    {
        public enum IconEffectVisualType
        {
            Empty,
            ManaPositive,
            ManaNegative,
            DamagePositive,
            DamageNegative,
            Bleeding,
            Poison,
            DefencePositive,
            DefenceNegative,
            Stun,
            /// <summary>
            /// As the last member, Count equals the number of types before it.
            /// </summary>
            Count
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
        private HeroIcon.HeroIconInfo[] iconsInfo;

        /// <summary>
        /// Used for slots built with a null hero.
        /// </summary>
        [SerializeField]
        private HeroIcon.HeroIconInfo iconInfoEmptySlot;

        [SerializeField]
        private IconEffectVisual[] iconEffectsVisuals;

        /// <summary>
        /// Built in Awake; if several entries share a class, the last one wins.
        /// </summary>
        private Dictionary<HeroClass, HeroIcon.HeroIconInfo> allIconsMap = new Dictionary<HeroClass, HeroIcon.HeroIconInfo>();

        private Dictionary<IconEffectVisualType, Sprite> iconEffectsImagesTable = new Dictionary<IconEffectVisualType, Sprite>();

        private static HeroesIconsManager instance;

        public static HeroesIconsManager Instance
        {
            get
            {
                return instance;
            }
        }

        public HeroIcon BuildIconForHero(Hero hero, bool isEnemy)
        {
            HeroIcon.HeroIconInfo info = null;
            // A hero whose class has no entry still gets an icon, returned unbuilt after a
            // warning.
            var heroIcon = (HeroIcon)Instantiate(heroIconPrefab);
            if (hero != null)
            {
                // The name combines the hero's class and the base hero's Id.
                heroIcon.name = "icon" + hero.Class + "_" + hero.Info.BaseHero.Id;

                if (allIconsMap.TryGetValue(hero.Class, out info))
                {
                    heroIcon.BuildFromHeroIconInfo(info, hero, isEnemy);
                }
                else
                {
                    Debug.LogWarning("No hero of class " + hero.Class + " in icons visuals list.");
                }
            }
            else
            {
                heroIcon.name = "iconEmptySlot";
                heroIcon.BuildFromHeroIconInfo(iconInfoEmptySlot, null, isEnemy);
            }
            return heroIcon;
        }

        public Transform BuildEmptySlot(bool isLockedSlot, bool isEnemy)
        {
            if (isEnemy && Game.Instance is GameOffline)
            {
                // Monster slot prefabs are used only for the enemy side of a GameOffline game;
                // every other case uses the hero slot prefabs.
                return (Transform)Instantiate(isLockedSlot ? monsterIconLockedSlotPrefab : monsterIconEmptySlotPrefab);
            }
            return (Transform)Instantiate(isLockedSlot ? heroIconLockedSlotPrefab : heroIconEmptySlotPrefab);
        }

        public Sprite GetEffectIconByEffectIconType(IconEffectVisualType iconType)
        {
            Sprite icon = null;
            // Returns null for types with no configured sprite.
            iconEffectsImagesTable.TryGetValue(iconType, out icon);
            return icon;
        }

        protected override void Awake()
        {
            // Set before base.Awake so the instance is available as early as possible.
            instance = this;
            base.Awake();

            foreach (var info in iconsInfo)
            {
                allIconsMap[info.heroClass] = info;
            }

            foreach (var iconEffectsVisual in iconEffectsVisuals)
            {
                // Indexer assignment overwrites, so a duplicate type keeps the last sprite listed.
                iconEffectsImagesTable[iconEffectsVisual.type] = iconEffectsVisual.iconImage;
            }
        }

        protected virtual void OnDestroy()
        {
            instance = null;
        }
    }
}
