/*
 * Shows an overlay window comparing a hero's active ability at Rare rarity with the ability of the
 * hero that form upgrades into. Build first walks the hero up its upgrade chain to the Rare form,
 * then finds that form's upgrade target. It fills paired UI arrays, where index 0 holds the Rare
 * hero and index 1 the upgraded one. Hero settings are found by id among all HeroSettings
 * instances, and each step builds a new HeroProgress that carries over experience, level, items
 * and soul count.
 */
using System;
using System.Linq;
using Game.Settings;
using Local;
using Localization;
using UI.HeroInfo;
using UnityEngine;
using UnityEngine.UI;

public class AbilityInfoWindow : UI.SimpleWindow
{
    public override bool CanOverlapOtherWindows { get { return true; } }
    public override bool CanHideOtherWindows { get { return true; } }

    [SerializeField]
    private Text description;

    [Header("Icons")]
    [SerializeField]
    private HeroCollectionIconReward currentHeroIcon;

    [SerializeField]
    private HeroCollectionIconReward upgradedHeroIcon;

    [Header("Abilities")]
    [SerializeField]
    private Text[] abilityNameText;

    [SerializeField]
    private Text abilityDescriptionText;

    [SerializeField]
    private Image abilityIcon;

    [SerializeField]
    private Text[] abilityEffectValueText;

    [SerializeField]
    private Text[] abilityPriceText;

    [SerializeField]
    private Image[] abilityEffectIcon;

    /// <summary>
    /// The settings chain must reach Rare through UpgradeTo ids and go one step further; a missing
    /// id at any step throws ArgumentException. The paired text and image arrays need at least two
    /// entries each.
    /// </summary>
    public void Build(HeroProgress hero)
    {
        // The loop stops only at Rare; each pass replaces hero with its upgrade target, so a
        // Common hero is turned into its Rare form before anything is shown.
        while (hero.Settings.Rarity != Rarity.Rare)
        {
            var nextHeroSettings = MultitonBehaviour<object, HeroSettings>.AllInstances.FirstOrDefault(h => h.Id == hero.Settings.UpgradeTo);
            if (nextHeroSettings == null)
                throw new ArgumentException("Wrong hero");
            hero = new HeroProgress(nextHeroSettings, hero.Expirience, hero.CurrentLevel, hero.Items, hero.CurrentSoulCount, PlayerProgress.Instance);
        }
        currentHeroIcon.BuildForHero(hero);

        var upgradedSettings = MultitonBehaviour<object, HeroSettings>.AllInstances.FirstOrDefault(h => h.Id == hero.Settings.UpgradeTo);
        if (upgradedSettings == null)
            throw new ArgumentException("Wrong hero");
        var upgradedHero = new HeroProgress(upgradedSettings, hero.Expirience, hero.CurrentLevel, hero.Items, hero.CurrentSoulCount, PlayerProgress.Instance);


        upgradedHeroIcon.BuildForHero(upgradedHero);

        Localizer.LocalizeAndShow(description, "ability_upgrade_description");

        // The large icon and the description come from the upgraded ability only, while names,
        // prices, effect icons and effect values are shown for both heroes.
        abilityIcon.sprite = GameObjectsImagesUtils.LoadAbilityIcon(upgradedHero.Settings.AbilityActive.ImageFileName);

        HeroInfoWindow.SetUpAbilityName(abilityNameText[0], hero.Settings.AbilityActive.ItemName, hero.Settings.Rarity);
        HeroInfoWindow.SetUpAbilityName(abilityNameText[1], upgradedHero.Settings.AbilityActive.ItemName, upgradedHero.Settings.Rarity);

        Localizer.LocalizeAndShow(abilityDescriptionText, upgradedHero.Settings.AbilityActive.Description);

        abilityPriceText[0].text = HeroInfoWindow.GetAbilityCost(hero.Settings).ToString();
        abilityPriceText[1].text = HeroInfoWindow.GetAbilityCost(upgradedHero.Settings).ToString();

        SetAbilityIcon(hero.Settings.AbilityActive, abilityEffectIcon[0]);
        SetAbilityIcon(upgradedHero.Settings.AbilityActive, abilityEffectIcon[1]);

        EvolutionWindow.SetUpAbilityEffectValue(hero, abilityEffectValueText[0]);
        EvolutionWindow.SetUpAbilityEffectValue(upgradedHero, abilityEffectValueText[1]);
    }

    /// <summary>
    /// Maps a rarity to its lowercase key, e.g. Epic gives "epic"; any other value throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static String GetRarityLockitValue(Rarity rarity)
    {
        switch (rarity)
        {
            case Rarity.Common:
                return "common";
            case Rarity.Rare:
                return "rare";
            case Rarity.Epic:
                return "epic";
            case Rarity.Legendary:
                return "legendary";
            default:
                throw new ArgumentOutOfRangeException("rarity", rarity, null);
        }
    }

    /// <summary>
    /// Only the first effect's icon is used; with no effects the image keeps the sprite it already
    /// had.
    /// </summary>
    private static void SetAbilityIcon(Ability ability, Image image)
    {
        var effect = ability.Effects.FirstOrDefault();
        if (effect != null)
            image.sprite = GameObjectsImagesUtils.LoadEffectIcon(effect.ImageFileName);
    }
}
