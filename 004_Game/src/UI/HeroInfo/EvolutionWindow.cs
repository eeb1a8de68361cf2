/*
 * Shows the evolution preview for one hero. Build takes the hero, finds the evolved form from the
 * settings whose Id matches the hero's UpgradeTo, and fills both icons, the defense values, the
 * price, the error text, the upgrade info text and either the slot panel or the skill comparison
 * panel. Build must run before Confirm, because it caches upgradePrice and currentHero, and
 * DoAwake must already have wired the confirm button. When the hero lacks souls and no other error
 * applies, ShowHeroFindPoints marks where the hero can be obtained: boss event rewards, gold or
 * gem portal pools, and PvP pools. Confirm charges the cached price, or offers a coin pack if gold
 * is short, then closes the window and raises OnConfirm.
 */
using Game.Settings;
using GameEvent;
using Localization;
using Local;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections.Generic;

namespace UI.HeroInfo
{
    public class EvolutionWindow : SimpleWindow
    {
        [SerializeField]
        private Button confirmButton;

        [SerializeField]
        private Button buyButton;

        [Header("Icons"), SerializeField]
        private HeroCollectionIcon currentHeroIcon;

        [SerializeField]
        private HeroCollectionIcon upgradedHeroIcon;

        [Header("Upgrade from to"), SerializeField]
        private Text[] healths;

        [Header("Panels"), SerializeField]
        private GameObject heroFindPanel;

        [SerializeField]
        private GameObject upgradePanel;

        [SerializeField]
        private GameObject abilityPanel;

        [SerializeField]
        private GameObject slotUpgradeRoot;

        [SerializeField]
        private GameObject skillUpgradeRoot;

        [Header("Texts"), SerializeField]
        private Text upgradeInfoText;

        [SerializeField]
        private GameObject evolutionErrorRoot;

        [SerializeField]
        private Text evolutionErrorText;

        [SerializeField]
        private Text evolutionPriceText;

        [Header("Images"), SerializeField]
        private GameObject[] slotsLeft;

        [SerializeField]
        private GameObject[] slotsRight;

        [Header("Hero search points"), SerializeField]
        private GameObject PvPPoint;

        [SerializeField]
        private GameObject BossPoint;

        [SerializeField]
        private GameObject PortalPoint;

        [SerializeField]
        private GameObject PortalGemPoint;

        [Header("Abilities"), SerializeField]
        private Text abilityNameText;

        [SerializeField]
        private Text abilityDescriptionText;

        [SerializeField]
        private Image abilityIcon;

        [SerializeField]
        private Text[] abilityEffectValueText;

        [SerializeField]
        private Text[] abilityPriceText;

        [SerializeField]
        private Image abilityEffectIcon;

        /// <summary>
        /// Confirm invokes this after the gold is deducted and the window is closed, so the
        /// subscriber sees the charged balance.
        /// </summary>
        public Action OnConfirm;

        /// <summary>
        /// Build computes this from the evolved hero's settings and Confirm reads it, so it holds
        /// the price as of the last Build.
        /// </summary>
        private int upgradePrice;

        /// <summary>
        /// Set by Build; ShowHeroFindPoints matches its settings Id against boss rewards, portal
        /// pools and PvP pools.
        /// </summary>
        public HeroProgress currentHero;

        /// <summary>
        /// Returning true lets this window be shown while other windows stay open.
        /// </summary>
        public override bool CanOverlapOtherWindows
        {
            get
            {
                return true;
            }
        }

        protected override void DoAwake()
        {
            base.DoAwake();
            // The listener is added once at awake, so calling Build repeatedly does not add more
            // click handlers.
            confirmButton.onClick.AddListener(Confirm);
        }

        /// <summary>
        /// Every call re-checks gold, souls, player grade and rarity against the current player
        /// state, so the window reflects the state at the time of the call.
        /// </summary>
        public void Build(HeroProgress hero)
        {
            currentHeroIcon.BuildForHero(hero, hero.Settings);
            currentHero = hero;
            ButtonsToBlock.Add(confirmButton.gameObject);
            ButtonsToBlock.Add(buyButton.gameObject);
            bool secondHeroTutorialShown = TutorialHeroes.IsShowed(TutorialHeroes.TutorialType.SecondHero);
            // Buying stays disabled until the second-hero tutorial has been shown.
            DisableUI.SetEnabled(buyButton.gameObject, secondHeroTutorialShown);
            HeroSettings heroSettings = MultitonBehaviour<object, HeroSettings>.AllInstances.FirstOrDefault((HeroSettings h) => h.Id == hero.Settings.UpgradeTo);
            // The evolved copy keeps the hero's experience, level, items and soul count, so both
            // columns compare at the same progress. If no settings match UpgradeTo, the hero
            // itself stands in and both columns show the same values.
            HeroProgress upgradedHero = (heroSettings != null) ? new HeroProgress(heroSettings, hero.Expirience, hero.CurrentLevel, hero.Items, hero.CurrentSoulCount, PlayerProgress.Instance) : hero;
            upgradedHeroIcon.BuildForHero(upgradedHero, upgradedHero.Settings);
            healths[0].text = hero.Defense.ToString();
            healths[1].text = upgradedHero.Defense.ToString();
            // The soul target comes from the current hero's settings, while the price below comes
            // from the evolved hero's settings.
            int upgradeTarget = HeroProgress.GetUpgradeTarget(hero.Settings);
            bool enoughSouls = hero.CurrentSoulCount >= upgradeTarget;
            upgradePrice = GetUpgradePrice(upgradedHero.Settings);
            bool enoughGold = PlayerProgress.Instance.Gold >= upgradePrice;
            evolutionPriceText.text = upgradePrice.ToString();
            bool rarityAtMax = !PlayerProgress.Instance.CanUpgradeRarity(hero.Settings);
            bool enoughLevel = EvolutionWindow.IsEnoughLevelToUpgrade(hero);
            // canUpgrade requires all four checks to pass; it is only used to decide whether an
            // error key is chosen.
            bool canUpgrade = enoughGold && enoughSouls && !rarityAtMax && enoughLevel;
            // An error shows when the grade is too low, or when souls suffice but gold is short or
            // rarity is maxed. Example: the grade is fine and the hero has 4 of 10 souls, so
            // showError is false and the find points are shown instead.
            bool showError = !enoughLevel || (enoughSouls && (!enoughGold || rarityAtMax));
            evolutionErrorRoot.SetActive(showError);
            evolutionErrorText.gameObject.SetActive(showError);
            ShowHeroFindPoints(!enoughSouls && !showError);
            // Gold is not part of this check. With souls, rarity and level all satisfied but too
            // little gold, the button stays enabled and Confirm routes to the coin purchase.
            DisableUI.SetEnabled(confirmButton.gameObject, enoughSouls && !rarityAtMax && enoughLevel);
            if (!canUpgrade)
            {
                string key = string.Empty;
                object[] args = new object[0];
                // Keys are chosen in this priority: max rarity, then level (with the required
                // level as an argument), then souls, then gold. When souls are the only lack, the
                // text is still localized, but its object was hidden above.
                if (rarityAtMax)
                {
                    key = "evolution_error_3";
                }
                else if (!enoughLevel)
                {
                    key = "evolution_error_2";
                    args = new object[]
                    {
                        GetEnoughLevelToUpgrade(hero)
                    };
                }
                else if (!enoughSouls)
                {
                    key = "hero_obtain_places";
                }
                else if (!enoughGold)
                {
                    key = "not enough soft desc";
                }
                Localizer.LocalizeAndShow(evolutionErrorText, key, args);
            }
            // The type is taken from the evolved rarity; for example, evolving into Rare gives
            // Slot.
            EvolutionWindow.UpgradeType upgradeType = EvolutionWindow.GetUpgradeType(upgradedHero.Settings.Rarity);
            upgradeInfoText.gameObject.SetActive(true);
            // At max rarity, info text 4 replaces the type-specific text. For UpgradeType.None, no
            // case matches, so the text object is activated without being re-localized.
            if (rarityAtMax)
            {
                Localizer.LocalizeAndShow(upgradeInfoText, "evolution_upgrade_info_4", new object[0]);
            }
            else
            {
                switch (upgradeType)
                {
                    case EvolutionWindow.UpgradeType.Slot:
                        Localizer.LocalizeAndShow(upgradeInfoText, "evolution_upgrade_info_1", new object[0]);
                        break;
                    case EvolutionWindow.UpgradeType.Skill:
                        Localizer.LocalizeAndShow(upgradeInfoText, "evolution_upgrade_info_2", new object[0]);
                        break;
                    case EvolutionWindow.UpgradeType.Ability:
                        Localizer.LocalizeAndShow(upgradeInfoText, "evolution_upgrade_info_3", new object[0]);
                        break;
                }
            }
            if (!rarityAtMax)
            {
                switch (upgradeType)
                {
                    case EvolutionWindow.UpgradeType.Slot:
                        upgradePanel.SetActive(true);
                        abilityPanel.SetActive(false);
                        slotUpgradeRoot.SetActive(true);
                        skillUpgradeRoot.SetActive(false);
                        // The slot panel compares the inventory type arrays of the current and
                        // evolved settings.
                        PrepareSlotUpgradeVisual(hero.Settings.Inventory, upgradedHero.Settings.Inventory);
                        break;
                    case EvolutionWindow.UpgradeType.Skill:
                    // Skill and Ability share one panel. slotUpgradeRoot and skillUpgradeRoot are
                    // not touched on this branch, so they keep whatever state they had before.
                    case EvolutionWindow.UpgradeType.Ability:
                        upgradePanel.SetActive(true);
                        abilityPanel.SetActive(true);
                        PrepareSkillUpgradeVisual(hero, upgradedHero);
                        break;
                }
            }
            else
            {
                upgradePanel.SetActive(false);
                abilityPanel.SetActive(false);
            }
        }

        /// <summary>
        /// Hides or shows the find panel. When shown, it first switches all four markers off, then
        /// turns each one back on if its source contains currentHero.
        /// </summary>
        private void ShowHeroFindPoints(bool show)
        {
            heroFindPanel.SetActive(show);
            if (!show)
            {
                return;
            }
            // Only rewards from the current boss event's group are gathered. A negative group
            // index leaves the list empty, so BossPoint stays off.
            int bossEventId = EventsController.Instance.GetActualBossEvent().TargetEventId;
            List<Local.Reward> bossRewards = new List<Local.Reward>();
            EventSettings eventSettings = MultitonBehaviour<object, EventSettings>.AllInstances.FirstOrDefault((EventSettings item) => item.EventId == bossEventId);
            int eventGroup = EventInfo.GetEventGroup(bossEventId);
            bool foundInBoss = false;
            BossPoint.SetActive(false);
            PortalPoint.SetActive(false);
            PortalGemPoint.SetActive(false);
            PvPPoint.SetActive(false);
            if (eventGroup >= 0)
            {
                foreach (Game.Settings.Reward reward in eventSettings.Groups[eventGroup].Rewards)
                {
                    // Each reward is converted into a Local.Reward so that its HeroesConverted
                    // list can be read below.
                    bossRewards.Add(new Local.Reward(reward.Gold, reward.Glory, reward.MaxTurns, reward.Diamond, reward.Items, reward.Heroes, reward.TreasureChests));
                }
            }
            for (int i = 0; i < bossRewards.Count; i++)
            {
                Local.Reward eventReward = bossRewards[i];
                if (!(eventReward != null && !eventReward.IsEmpty && eventReward.Heroes == null || eventReward.Heroes.Length == 0))
                {
                    if (!foundInBoss)
                    {
                        // Only the first hero of each reward is compared, using the string form of
                        // both Ids.
                        if (currentHero.Settings.Id.ToString() == eventReward.HeroesConverted[0].Id.ToString())
                        {
                            BossPoint.SetActive(true);
                            foundInBoss = true;
                            break;
                        }
                        BossPoint.SetActive(false);
                    }
                }
            }
            // Only gold portal pools with a positive chance count, so a pool whose Chance is 0
            // never marks the hero.
            PortalPoolSettings[] goldPortalPools = (from o in MultitonBehaviour<object, PortalPoolSettings>.AllInstances
                                          where o.TypePortal == PortalType.Gold
                                          where o.Chance > 0
                                          select o).ToArray<PortalPoolSettings>();
            foreach (PortalPoolSettings portalPoolSettings in goldPortalPools)
            {
                if (portalPoolSettings.Type == PortalPoolSettings.PoolType.Heroes)
                {
                    bool inGoldPortal = portalPoolSettings.ContainsID(currentHero.Settings.Id.ToString(), portalPoolSettings);
                    // Each hero pool overwrites PortalPoint, so unless a match breaks out early,
                    // the marker ends up showing the result of the last pool checked.
                    PortalPoint.SetActive(inGoldPortal);
                    if (inGoldPortal)
                    {
                        break;
                    }
                }
            }
            PortalPoolSettings[] gemPortalPools = (from o in MultitonBehaviour<object, PortalPoolSettings>.AllInstances
                                           where o.TypePortal == PortalType.Gem
                                           where o.Chance > 0
                                           select o).ToArray<PortalPoolSettings>();
            foreach (PortalPoolSettings gemPoolSettings in gemPortalPools)
            {
                if (gemPoolSettings.Type == PortalPoolSettings.PoolType.Heroes)
                {
                    // The gem marker follows the same rule: the last hero pool checked decides the
                    // result unless an earlier match breaks out.
                    bool inGemPortal = gemPoolSettings.ContainsID(currentHero.Settings.Id.ToString(), gemPoolSettings);
                    PortalGemPoint.SetActive(inGemPortal);
                    if (inGemPortal)
                    {
                        break;
                    }
                }
            }
            // Every PvP pool's hero list is scanned and the method returns at the first match.
            // This is the final step, so the early return skips nothing.
            pvpPool[] pvpPools = MultitonBehaviour<object, pvpPool>.AllInstances.ToArray<pvpPool>();
            foreach (pvpPool pvpPool in pvpPools)
            {
                foreach (int heroId in pvpPool.Heroes)
                {
                    if (currentHero.Settings.Id == heroId)
                    {
                        PvPPoint.SetActive(true);
                        return;
                    }
                    PvPPoint.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Compares Grade + 1 against the required level. Example: Grade 4 with a requirement of 5
        /// gives 5 &gt;= 5 and passes; Grade 3 fails.
        /// </summary>
        private static bool IsEnoughLevelToUpgrade(HeroProgress hero)
        {
            return PlayerProgress.Instance.Grade + 1 >= GetEnoughLevelToUpgrade(hero);
        }

        private static int GetEnoughLevelToUpgrade(HeroProgress hero)
        {
            // The required player level is looked up in PlayerLevelsToUpgrade using the current
            // hero's rarity index.
            return SingletonBehaviour<HeroUpgrade>.Instance.PlayerLevelsToUpgrade[Rarity.GetRarityIndex(hero.Settings.Rarity)];
        }

        /// <summary>
        /// The name, description and icons come from the evolved hero's active ability. The cost
        /// and effect value texts use index 0 for the current hero and index 1 for the evolved one.
        /// </summary>
        private void PrepareSkillUpgradeVisual(HeroProgress from, HeroProgress to)
        {
            this.abilityIcon.sprite = GameObjectsImagesUtils.LoadAbilityIcon(to.Settings.AbilityActive.ImageFileName);
            HeroInfoWindow.SetUpAbilityName(this.abilityNameText, to.Settings.AbilityActive.ItemName, to.Settings.Rarity);
            Localizer.LocalizeAndShow(this.abilityDescriptionText, to.Settings.AbilityActive.Description, new object[0]);
            this.abilityPriceText[0].text = HeroInfoWindow.GetAbilityCost(from.Settings).ToString();
            this.abilityPriceText[1].text = HeroInfoWindow.GetAbilityCost(to.Settings).ToString();
            this.SetAbilityIcon(to.Settings.AbilityActive);
            EvolutionWindow.SetUpAbilityEffectValue(from, this.abilityEffectValueText[0]);
            EvolutionWindow.SetUpAbilityEffectValue(to, this.abilityEffectValueText[1]);
        }

        private void SetAbilityIcon(Ability ability)
        {
            // Only the first effect's icon is used; an ability with no effects leaves the previous
            // sprite in place.
            Effect effect = ability.Effects.FirstOrDefault<Effect>();
            if (effect != null)
            {
                this.abilityEffectIcon.sprite = GameObjectsImagesUtils.LoadEffectIcon(effect.ImageFileName);
            }
        }

        /// <summary>
        /// Uses the first effect of the hero's active ability. The formula is evaluated for that
        /// hero (0 when there is no formula), passed through ModifyValue, made absolute, and
        /// inserted into Formatting. Example: ModifyValue gives -25 and Formatting is "{0}%", so
        /// the text becomes "25%". With no effect, the text is emptied.
        /// </summary>
        public static void SetUpAbilityEffectValue(HeroProgress hero, Text abilityEffectValueText)
        {
            Effect effect = hero.Settings.AbilityActive.Effects.FirstOrDefault<Effect>();
            if (effect != null)
            {
                FormulaSettings valueFormula = effect.ValueFormula;
                int effectValue = Mathf.Abs(effect.ModifyValue((valueFormula != null) ? FormulaManager.GetFormula(valueFormula, hero, null, null, null, null).ValueInt : 0));
                abilityEffectValueText.text = string.Format(effect.Formatting, effectValue);
            }
            else
            {
                abilityEffectValueText.text = string.Empty;
            }
        }

        /// <summary>
        /// Null entries in either array are skipped, and every slot receives the full inventory
        /// type array for its side.
        /// </summary>
        private void PrepareSlotUpgradeVisual(ItemSettings.ItemType[] invFrom, ItemSettings.ItemType[] invTo)
        {
            foreach (GameObject slotObject in from slot in this.slotsLeft
                                              where slot != null
                                              select slot)
            {
                slotObject.GetComponent<EvolutionSlot>().Build(invFrom);
            }
            foreach (GameObject slotObject in from slot in this.slotsRight
                                               where slot != null
                                               select slot)
            {
                slotObject.GetComponent<EvolutionSlot>().Build(invTo);
            }
        }

        /// <summary>
        /// The price comes from HeroUpgrade for the given settings; Build passes the evolved hero's
        /// settings.
        /// </summary>
        private static int GetUpgradePrice(HeroSettings hero)
        {
            return SingletonBehaviour<HeroUpgrade>.Instance.GetHeroRarityUpgradeCost(hero);
        }

        /// <summary>
        /// Maps the evolved rarity as follows: Common to None, Rare to Slot, Epic to Skill,
        /// Legendary to Slot, and any other value to Ability.
        /// </summary>
        private static EvolutionWindow.UpgradeType GetUpgradeType(Game.Settings.Rarity rarity)
        {
            switch (rarity)
            {
                case Game.Settings.Rarity.Common:
                    return EvolutionWindow.UpgradeType.None;
                case Game.Settings.Rarity.Rare:
                    return EvolutionWindow.UpgradeType.Slot;
                case Game.Settings.Rarity.Epic:
                    return EvolutionWindow.UpgradeType.Skill;
                default:
                    if (rarity != Game.Settings.Rarity.Legendary)
                    {
                        return EvolutionWindow.UpgradeType.Ability;
                    }
                    return EvolutionWindow.UpgradeType.Slot;
            }
        }

        /// <summary>
        /// Gold is checked again at click time because it may have changed since Build. If it is
        /// short, the coin pack dialog opens with an empty callback and this window stays open;
        /// otherwise the price is subtracted, the window closes, and OnConfirm runs.
        /// </summary>
        public void Confirm()
        {
            if (PlayerProgress.Instance.Gold < upgradePrice)
            {
                UI.DialogWindows.BuyCoinPackDialog.ShowForExpansiveAction(upgradePrice, delegate (bool isOK)
                {
                }, UI.DialogWindows.BuyCoinPackDialog.ShowType.Other);
                return;
            }
            PlayerProgress.Instance.Gold -= upgradePrice;
            Close();
            OnConfirm();
        }

        /// <summary>
        /// Build has no panel or info-text branch for None.
        /// </summary>
        private enum UpgradeType
        {
            Slot,
            Skill,
            Ability,
            None
        }
    }
}
