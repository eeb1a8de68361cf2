/*
 * Static helpers that load sprites and textures from Unity Resources folders by name: hero icons
 * and battle portraits, items, treasure chests, effect and ability icons, coin and diamond packs,
 * and event banners. The loaders build a path of folder, slash and file name and return whatever
 * Resources.Load gives, which is null when no asset matches. Hero loaders accept either hero
 * settings or a hero's progress; for progress they use its Settings.
 */
using System;

/// <summary>
/// Утилита для поиска спрайтов по названию и типу в папках с играми.
/// </summary>
public static class GameObjectsImagesUtils
{
    #region Hero

    /// <summary>
    /// Returns baseHero when it is given, otherwise the Settings of localHero. Returns null when
    /// both are missing or localHero has no Settings.
    /// </summary>
    private static Game.Settings.HeroSettings FindActualBaseHero(Game.Settings.HeroSettings baseHero, Local.HeroProgress localHero)
        {
            if (baseHero == null && localHero == null)
            {
                return null;
            }

            // Если указан только локальный герой -> находим глобальные настройки.
            if (baseHero == null)
            {
                baseHero = localHero.Settings;
            }
            if (baseHero == null)
            {
                return null;
            }

            return baseHero;
        }

        public enum HeroImageType
        {
            Icon = 0,
            StartBattle = 1,
            WinBattle = 2,
            LoseBattle = 3
        }

        public static string HeroImagePostfixByLevel(Local.HeroProgress hero, bool showLastLevel)
        {
            var imageNameSuffix = string.Empty;
            
            return imageNameSuffix;
        }

        /// <summary>
        /// Maps the image type to a folder and a name field. Icon and any unknown value use
        /// heroIcons with ImageFileName; the battle types use heroes with the start, win or lose
        /// image name. Returns null when no settings can be found.
        /// </summary>
        public static UnityEngine.Sprite LoadHeroImageByTypeAndLevel(Game.Settings.HeroSettings baseHero, Local.HeroProgress localHero, HeroImageType imageType, bool showLastLevel = false)
        {
            var actualBaseHero = FindActualBaseHero(baseHero, localHero);
            if (actualBaseHero == null)
            {
                return null;
            }

            string resourceDirectory = string.Empty;
            string imageName = string.Empty;
            switch (imageType)
            {
                case HeroImageType.Icon:
                    resourceDirectory = "heroIcons";
                    imageName = actualBaseHero.ImageFileName;
                    break;
                case HeroImageType.StartBattle:
                    resourceDirectory = "heroes";
                    imageName = actualBaseHero.StartImageName;
                    break;
                case HeroImageType.WinBattle:
                    resourceDirectory = "heroes";
                    imageName = actualBaseHero.WinImageName;
                    break;
                case HeroImageType.LoseBattle:
                    resourceDirectory = "heroes";
                    imageName = actualBaseHero.LoseImageName;
                    break;
                default:
                    resourceDirectory = "heroIcons";
                    imageName = actualBaseHero.ImageFileName;
                    break;
            }

            UnityEngine.Sprite result = null;
            var foldersPath = string.Format("{0}/", resourceDirectory);
            var imageNameSuffix = HeroImagePostfixByLevel(localHero, showLastLevel);
            // Tries the name with the suffix first. Only a non-empty suffix that finds nothing
            // leads to a second load of the bare name.
            result = UnityEngine.Resources.Load<UnityEngine.Sprite>(foldersPath + imageName + imageNameSuffix);
            if (imageNameSuffix != string.Empty && result == null)
            {
                result = UnityEngine.Resources.Load<UnityEngine.Sprite>(foldersPath + imageName);
            }
            
            return result;
        }

        public static UnityEngine.Sprite LoadHeroIcon(Local.HeroProgress hero)
        {
            // Tries the suffixed icon name and falls back to the bare ImageFileName when that
            // returns null. hero.Settings is dereferenced, so it must be set.
            return hero == null ? null : LoadHeroIcon(hero.Settings.ImageFileName + HeroImagePostfixByLevel(hero, false)) ?? LoadHeroIcon(hero.Settings.ImageFileName);
        }

        public static UnityEngine.Sprite LoadHeroIcon(Game.Settings.HeroSettings hero)
        {
            return hero == null ? null : LoadHeroIcon(hero.ImageFileName);
        }

        public static UnityEngine.Sprite LoadHeroIcon(string hero)
        {
            // The path is heroIcons/ plus the name; for example, "archer" loads heroIcons/archer.
            return UnityEngine.Resources.Load<UnityEngine.Sprite>("heroIcons/" + hero);
        }

        public static UnityEngine.Sprite LoadHeroPortrait(string hero)
        {
            // Portraits share the heroes folder with the battle images loaded above.
            return UnityEngine.Resources.Load<UnityEngine.Sprite>("heroes/" + hero);
        }

        #endregion
        
        public static UnityEngine.Sprite LoadItemImage(Game.Settings.ItemSettings baseItem)
        {
            if (baseItem == null)
            {
                return null;
            }
            var resourceDirectory = "items";
            var imageName = baseItem.ImageFileName;
            var foldersPath = string.Format("{0}/{1}", resourceDirectory, imageName);
            return UnityEngine.Resources.Load<UnityEngine.Sprite>(foldersPath);
        }

        public static UnityEngine.Sprite LoadTreasureChestImage(Game.Settings.TreasureChestSettings baseItem)
        {
            if (baseItem == null)
            {
                return null;
            }
            var resourceDirectory = "chests";
            // The rarity's enum name is lower-cased and appended, so a rarity named "Rare" loads
            // chests/icon_inst_chest_rare.
            var imageName = "icon_inst_chest_" + baseItem.Rarity.ToString().ToLower();
            var foldersPath = string.Format("{0}/{1}", resourceDirectory, imageName);
            return UnityEngine.Resources.Load<UnityEngine.Sprite>(foldersPath);
        }

        public static UnityEngine.Sprite LoadEffectIcon(string name)
        {
            var foldersPath = string.Format("{0}/{1}", "effects_icons", name);
            return UnityEngine.Resources.Load<UnityEngine.Sprite>(foldersPath);
        }

        public static UnityEngine.Sprite LoadAbilityIcon(string name)
        {
            var foldersPath = string.Format("{0}/{1}", "active_abilities", name);
            return UnityEngine.Resources.Load<UnityEngine.Sprite>(foldersPath);
        }

        #region Bank

        /// <summary>
        /// Bank pack icons are loaded from coin_packs and diamond_packs, using the name as given.
        /// </summary>
        public static UnityEngine.Sprite LoadCoinPackIcon(string name)
        {
            var foldersPath = string.Format("{0}/{1}", "coin_packs", name);
            return UnityEngine.Resources.Load<UnityEngine.Sprite>(foldersPath);
        }

        public static UnityEngine.Sprite LoadDiamondPackIcon(string name)
        {
            var foldersPath = string.Format("{0}/{1}", "diamond_packs", name);
            return UnityEngine.Resources.Load<UnityEngine.Sprite>(foldersPath);
        }

        #endregion
        
        public static UnityEngine.Texture2D LoadEventBanner(string name)
        {
            var foldersPath = string.Format("{0}/{1}", "event_banners", name);
            // Returns a Texture2D, not a Sprite. The notification screen uses a null result here
            // to choose between a local banner and a download.
            return UnityEngine.Resources.Load<UnityEngine.Texture2D>(foldersPath);
        }
    }
