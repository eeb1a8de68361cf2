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

        public Action OnConfirm;

        private int upgradePrice;

        public HeroProgress currentHero;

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
            confirmButton.onClick.AddListener(Confirm);
        }

        public void Build(HeroProgress hero)
        {
            currentHeroIcon.BuildForHero(hero, hero.Settings);
            currentHero = hero;
            ButtonsToBlock.Add(confirmButton.gameObject);
            ButtonsToBlock.Add(buyButton.gameObject);
            bool p_enabled = TutorialHeroes.IsShowed(TutorialHeroes.TutorialType.SecondHero);
            DisableUI.SetEnabled(buyButton.gameObject, p_enabled);
            HeroSettings heroSettings = MultitonBehaviour<object, HeroSettings>.AllInstances.FirstOrDefault((HeroSettings h) => h.Id == hero.Settings.UpgradeTo);
            HeroProgress hero2 = (heroSettings != null) ? new HeroProgress(heroSettings, hero.Expirience, hero.CurrentLevel, hero.Items, hero.CurrentSoulCount, PlayerProgress.Instance) : hero;
            upgradedHeroIcon.BuildForHero(hero2, hero2.Settings);
            healths[0].text = hero.Defense.ToString();
            healths[1].text = hero2.Defense.ToString();
            int upgradeTarget = HeroProgress.GetUpgradeTarget(hero.Settings);
            bool flag = hero.CurrentSoulCount >= upgradeTarget;
            upgradePrice = GetUpgradePrice(hero2.Settings);
            bool flag2 = PlayerProgress.Instance.Gold >= upgradePrice;
            evolutionPriceText.text = upgradePrice.ToString();
            bool flag3 = !PlayerProgress.Instance.CanUpgradeRarity(hero.Settings);
            bool flag4 = EvolutionWindow.IsEnoughLevelToUpgrade(hero);
            bool flag5 = flag2 && flag && !flag3 && flag4;
            bool flag6 = !flag4 || (flag && (!flag2 || flag3));
            evolutionErrorRoot.SetActive(flag6);
            evolutionErrorText.gameObject.SetActive(flag6);
            ShowHeroFindPoints(!flag && !flag6);
            DisableUI.SetEnabled(confirmButton.gameObject, flag && !flag3 && flag4);
            if (!flag5)
            {
                string key = string.Empty;
                object[] args = new object[0];
                if (flag3)
                {
                    key = "evolution_error_3";
                }
                else if (!flag4)
                {
                    key = "evolution_error_2";
                    args = new object[]
                    {
                        GetEnoughLevelToUpgrade(hero)
                    };
                }
                else if (!flag)
                {
                    key = "hero_obtain_places";
                }
                else if (!flag2)
                {
                    key = "not enough soft desc";
                }
                Localizer.LocalizeAndShow(evolutionErrorText, key, args);
            }
            EvolutionWindow.UpgradeType upgradeType = EvolutionWindow.GetUpgradeType(hero2.Settings.Rarity);
            upgradeInfoText.gameObject.SetActive(true);
            if (flag3)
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
            if (!flag3)
            {
                switch (upgradeType)
                {
                    case EvolutionWindow.UpgradeType.Slot:
                        upgradePanel.SetActive(true);
                        abilityPanel.SetActive(false);
                        slotUpgradeRoot.SetActive(true);
                        skillUpgradeRoot.SetActive(false);
                        PrepareSlotUpgradeVisual(hero.Settings.Inventory, hero2.Settings.Inventory);
                        break;
                    case EvolutionWindow.UpgradeType.Skill:
                    case EvolutionWindow.UpgradeType.Ability:
                        upgradePanel.SetActive(true);
                        abilityPanel.SetActive(true);
                        PrepareSkillUpgradeVisual(hero, hero2);
                        break;
                }
            }
            else
            {
                upgradePanel.SetActive(false);
                abilityPanel.SetActive(false);
            }
        }

        private void ShowHeroFindPoints(bool show)
        {
            heroFindPanel.SetActive(show);
            if (!show)
            {
                return;
            }
            int bossEventId = EventsController.Instance.GetActualBossEvent().TargetEventId;
            List<Local.Reward> list = new List<Local.Reward>();
            EventSettings eventSettings = MultitonBehaviour<object, EventSettings>.AllInstances.FirstOrDefault((EventSettings item) => item.EventId == bossEventId);
            int eventGroup = EventInfo.GetEventGroup(bossEventId);
            bool flag = false;
            BossPoint.SetActive(false);
            PortalPoint.SetActive(false);
            PortalGemPoint.SetActive(false);
            PvPPoint.SetActive(false);
            if (eventGroup >= 0)
            {
                foreach (Game.Settings.Reward reward in eventSettings.Groups[eventGroup].Rewards)
                {
                    list.Add(new Local.Reward(reward.Gold, reward.Glory, reward.MaxTurns, reward.Diamond, reward.Items, reward.Heroes, reward.TreasureChests));
                }
            }
            for (int i = 0; i < list.Count; i++)
            {
                Local.Reward reward2 = list[i];
                if (!(reward2 != null && !reward2.IsEmpty && reward2.Heroes == null || reward2.Heroes.Length == 0))
                {
                    if (!flag)
                    {
                        if (currentHero.Settings.Id.ToString() == reward2.HeroesConverted[0].Id.ToString())
                        {
                            BossPoint.SetActive(true);
                            flag = true;
                            break;
                        }
                        BossPoint.SetActive(false);
                    }
                }
            }
            PortalPoolSettings[] array = (from o in MultitonBehaviour<object, PortalPoolSettings>.AllInstances
                                          where o.TypePortal == PortalType.Gold
                                          where o.Chance > 0
                                          select o).ToArray<PortalPoolSettings>();
            foreach (PortalPoolSettings portalPoolSettings in array)
            {
                if (portalPoolSettings.Type == PortalPoolSettings.PoolType.Heroes)
                {
                    bool flag2 = portalPoolSettings.ContainsID(currentHero.Settings.Id.ToString(), portalPoolSettings);
                    PortalPoint.SetActive(flag2);
                    if (flag2)
                    {
                        break;
                    }
                }
            }
            PortalPoolSettings[] array2 = (from o in MultitonBehaviour<object, PortalPoolSettings>.AllInstances
                                           where o.TypePortal == PortalType.Gem
                                           where o.Chance > 0
                                           select o).ToArray<PortalPoolSettings>();
            foreach (PortalPoolSettings portalPoolSettings2 in array2)
            {
                if (portalPoolSettings2.Type == PortalPoolSettings.PoolType.Heroes)
                {
                    bool flag3 = portalPoolSettings2.ContainsID(currentHero.Settings.Id.ToString(), portalPoolSettings2);
                    PortalGemPoint.SetActive(flag3);
                    if (flag3)
                    {
                        break;
                    }
                }
            }
            pvpPool[] array3 = MultitonBehaviour<object, pvpPool>.AllInstances.ToArray<pvpPool>();
            foreach (pvpPool pvpPool in array3)
            {
                foreach (int num in pvpPool.Heroes)
                {
                    if (currentHero.Settings.Id == num)
                    {
                        PvPPoint.SetActive(true);
                        return;
                    }
                    PvPPoint.SetActive(false);
                }
            }
        }

        private static bool IsEnoughLevelToUpgrade(HeroProgress hero)
        {
            return PlayerProgress.Instance.Grade + 1 >= GetEnoughLevelToUpgrade(hero);
        }

        private static int GetEnoughLevelToUpgrade(HeroProgress hero)
        {
            return SingletonBehaviour<HeroUpgrade>.Instance.PlayerLevelsToUpgrade[Rarity.GetRarityIndex(hero.Settings.Rarity)];
        }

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
            Effect effect = ability.Effects.FirstOrDefault<Effect>();
            if (effect != null)
            {
                this.abilityEffectIcon.sprite = GameObjectsImagesUtils.LoadEffectIcon(effect.ImageFileName);
            }
        }

        public static void SetUpAbilityEffectValue(HeroProgress hero, Text abilityEffectValueText)
        {
            HeroSettings settings = hero.Settings;
            Effect effect = settings.AbilityActive.Effects.FirstOrDefault<Effect>();
            if (effect != null)
            {
                FormulaSettings valueFormula = effect.ValueFormula;
                int num = Mathf.Abs(effect.ModifyValue((valueFormula != null) ? FormulaManager.GetFormula(valueFormula, hero, null, null, null, null).ValueInt : 0));
                abilityEffectValueText.text = string.Format(effect.Formatting, num);
            }
            else
            {
                abilityEffectValueText.text = string.Empty;
            }
        }

        private void PrepareSlotUpgradeVisual(ItemSettings.ItemType[] invFrom, ItemSettings.ItemType[] invTo)
        {
            foreach (GameObject gameObject in from slot in this.slotsLeft
                                              where slot != null
                                              select slot)
            {
                gameObject.GetComponent<EvolutionSlot>().Build(invFrom);
            }
            foreach (GameObject gameObject2 in from slot in this.slotsRight
                                               where slot != null
                                               select slot)
            {
                gameObject2.GetComponent<EvolutionSlot>().Build(invTo);
            }
        }

        private static int GetUpgradePrice(HeroSettings hero)
        {
            return SingletonBehaviour<HeroUpgrade>.Instance.GetHeroRarityUpgradeCost(hero);
        }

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

        private enum UpgradeType
        {
            Slot,
            Skill,
            Ability,
            None
        }
    }
}
