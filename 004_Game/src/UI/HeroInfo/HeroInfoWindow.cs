/*
 * Shows one hero's portrait, title, defence with armor and item bonuses, equipment slots, active
 * ability and the level-up or purchase section. The window is built either from owned progress
 * (the Build overloads and BuildLocked for a progress) or from settings alone for a hero the
 * player lacks (BuildLocked for settings). Every build first fills the shared fields hero and
 * baseHero, and the later setup steps (inventory, bonus animators, abilities, evolution button,
 * unique offer block) read those fields, so a build must run before any button handler. Buttons
 * open nested equipment, evolution, upgrade and purchase windows, and their callbacks rebuild this
 * window from the changed progress. For a limited unique offer, the window follows BankItem stock
 * updates and ticks a countdown in Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Settings;
using Game.Common;
using HAPClient.Progress;
using Localization;
using UI;
using UI.Bank;
using UI.BattleReward.LevelUp;
using UI.DialogWindows;
using UI.HeroInfo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace UI.HeroInfo
{
    // The UI.Rarity component hides the settings enum inside namespace UI.
    using Rarity = Game.Settings.Rarity;
    /// <summary>
    /// Button handlers and events all act on the hero and baseHero held from the last build call.
    /// </summary>
    public class HeroInfoWindow : SimpleWindow
    {
        /// <summary>
        /// Animator state names passed to Animator.Play by PlayEvolutionAnimation; they must match
        /// states in the window's and the rarity border's controllers.
        /// </summary>
        private const string EVOLUTION_ANIMATION_STATE = "window_info_evolution";
        private const string EVOLUTION_BORDER_ANIMATION_STATE = "evolution_ramka";
        private const string WINDOW_IDLE_STATE = "idle";
        /// <summary>
        /// Seconds between starting the evolution animation and rebuilding the window with the
        /// upgraded hero. PlayBonusAnimation also uses it as a factor on the hiding state's length.
        /// </summary>
        private const float EVOLUTION_WINDOW_UPDATE_DELAY = 0.7f;
        /// <summary>
        /// Total evolution sequence length: after the 0.7 s rebuild point the coroutine waits
        /// another 4.3 − 0.7 = 3.6 s before returning to idle.
        /// </summary>
        private const float EVOLUTION_ANIMATION_DURATION = 4.3f;

        /// <summary>
        /// Set in DoAwake. OnDestroy clears it only if it still points here, so a newer window's
        /// registration survives an older window being destroyed.
        /// </summary>
        public static HeroInfoWindow Instance { get; private set; }

        [SerializeField] private HeroPortrait heroPortrait;
        public HeroPortrait HeroPortrait { get { return heroPortrait; } }

        [SerializeField] private Text heroTitleText;
        [SerializeField] private Text heroDefenceText;
        [Header("Bonuses")]
        [SerializeField] private Text bonusHeroDefenceText;

        /// <summary>
        /// Labels and images are indexed per non-armor item (0, 1, …), while bonusesAnimators
        /// reserves index 0 for armor and uses i + 1 for item i.
        /// </summary>
        [SerializeField]
        private List<Text> bonusesLabels = new List<Text>();

        [SerializeField]
        private List<Image> bonusesImages = new List<Image>();

        [SerializeField]
        private List<Animator> bonusesAnimators = new List<Animator>();

        /// <summary>
        /// Animator state names checked and played by PlayBonusAnimation: Empty and Stop are the
        /// resting hidden and shown states, In and Out the transitions between them.
        /// </summary>
        [SerializeField]
        private string bonusesAnimEmpty = string.Empty;

        [SerializeField]
        private string bonusesAnimIn = string.Empty;

        [SerializeField]
        private string bonusesAnimOut = string.Empty;

        [SerializeField]
        private string bonusesAnimStop = string.Empty;

        /// <summary>
        /// Must hold at least as many slots as baseHero.Inventory has entries, because
        /// SetUpInventory indexes the list up to that count.
        /// </summary>
        [SerializeField]
        private List<HeroItemSlot> equipmentSlots = new List<HeroItemSlot>();
        public List<HeroItemSlot> EquipmentSlots
        {
            get { return equipmentSlots; }
        }

        /// <summary>
        /// Wait used by HideWindowsWithDelay before calling HideCurrentState.
        /// </summary>
        [SerializeField]
        private float hideAfterAnimDelay = 1.5f;

        [Header("Abilities")]
        [SerializeField] private Text abilityNameText;
        [SerializeField] private Text abilityDescriptionText;
        [SerializeField] private Image abilityIcon;
        [SerializeField] private Text abilityEffectValueText;
        [SerializeField] private Text abilityPriceText;
        [SerializeField] private Image abilityEffectIcon;

        [SerializeField] private GameObject window;

        [SerializeField] private Button addToPartyButton;
        [SerializeField] private Text addToPartyLabel;
        [SerializeField] private LocalizerTextComponent addToPartyLabelLocalizer;

        [SerializeField] private HeroImprovingSection heroImprovingSection;

        /// <summary>
        /// Deferred bonus animations wait on this, so they only start once the window object is
        /// shown.
        /// </summary>
        private bool IsWindowActive
        {
            get
            {
                return window != null && window.activeSelf;
            }
        }

        /// <summary>
        /// Set by SetUpReceivingState. While true, every later build keeps the add-to-party button
        /// visible.
        /// </summary>
        [NonSerialized] private bool IsAfterReceive = false;

        /// <summary>
        /// baseHero is set by every build. hero is set only by builds that receive a progress, so
        /// BuildLocked for settings leaves it as it was.
        /// </summary>
        [Ignore] public HeroSettings baseHero;
        private Local.HeroProgress hero;

        [SerializeField] private Image heroTransitionImage;
        [SerializeField] private Image heroSilhouetteImage;
        [SerializeField] private GameObject closeGroup;

        [Header("Evolution")]
        [SerializeField] private SoulsSlider soulsSlider;
        [SerializeField] private ExpSlider expSlider;
        [SerializeField] private Button evolutionButton;

        [SerializeField] private Button abilityInfoButton;

        [Header("Unique Sku")]
        [SerializeField] private GameObject uniqueSkuBlock;
        [SerializeField] private Text uniqueSkuTimerText;
        /// <summary>
        /// Unique offer state. uniqueHeroEventLimit stays −1 until the first stock update arrives,
        /// and Update shows dashes for it until then.
        /// </summary>
        private bool isUniqueHeroWindow;
        private string uniqueHeroLimitTextPattern;
        private long uniqueHeroEventLimit;
        private DateTime eventExpirationTime;

        /// <summary>
        /// Kept so MakeEvolution can rebuild the upgraded hero in the same mode.
        /// </summary>
        private bool isImprovable = false;

        /// <summary>
        /// Registers the static Instance and wires the improving section's level-up and buy events.
        /// The slots are added to ButtonsToBlock so base GUI blocking and BlockGuiSoft cover them
        /// too.
        /// </summary>
        protected override void DoAwake()
        {
            base.DoAwake();
            Instance = this;

            if (heroImprovingSection != null)
            {
                heroImprovingSection.LevelUpHero += OnLevelUpClick;
                heroImprovingSection.BuyHero += OnBuyClick;
            }
            AddGUIBlockingElements();
        }

        /// <summary>
        /// Null entries in the serialized list are skipped instead of being registered.
        /// </summary>
        private void AddGUIBlockingElements()
        {
            if (equipmentSlots != null)
            {
                foreach (var slot in equipmentSlots.Where(slot => slot != null))
                {
                    ButtonsToBlock.Add(slot.gameObject);
                }
            }
        }

        /// <summary>
        /// Clears Instance only when it still refers to this window.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Coroutine that waits hideAfterAnimDelay seconds (1.5 by default) before hiding the
        /// current state.
        /// </summary>
        private IEnumerator HideWindowsWithDelay()
        {
            yield return new WaitForSeconds(hideAfterAnimDelay);
            HideCurrentState();
        }

        // Перед выходом в портал блокируем окно
        // Делаем окно без бекграунда и без кнопок
        public void PrepareForPortal()
        {
            // Turns on the toner and disables the close group and every close button. Destroying
            // the raycaster removes all pointer input to this window, and nothing in this class
            // adds it back.
            if (Toner != null)
                Toner.IsEnabled = true;

            if (closeGroup != null)
                DisableUI.SetEnabled(closeGroup, false, false, false, false, true);

            foreach (var button in closeButtons)
                DisableUI.SetEnabled(button.gameObject, false, false, false, false, true);

            var raycaster = GetComponent<BaseRaycaster>();
            if (raycaster != null)
                Destroy(raycaster);
        }

        /// <summary>
        /// Builds a non-improvable view and then locks it down for the portal.
        /// </summary>
        public void BuildForPortal(HeroSettings baseHero, Local.HeroProgress localHero)
        {
            Build(baseHero, localHero, false);
            PrepareForPortal();
        }

        /// <summary>
        /// Prefers the owned progress and falls back to a settings-only locked view. If both are
        /// null, nothing is built. With a progress, the portrait's soul bar is frozen at
        /// CurrentSoulCount − 1, so 5 souls show as 4.
        /// </summary>
        public void Build(HeroSettings baseHero, Local.HeroProgress localHero, bool isImprovable)
        {
            if (localHero != null)
            {
                Build(localHero, isImprovable, null, false);
            }
            else if (baseHero != null)
            {
                BuildLocked(baseHero, isImprovable);
            }

            var soulsSpawn = heroPortrait.soulProgressBar.GetComponent<SoulsSlider>();
            if (soulsSpawn != null && localHero != null)
            {
                soulsSpawn.autoUpdate = false;
                soulsSpawn.ChangeSlider(localHero.CurrentSoulCount - 1);
            }
        }

        /// <summary>
        /// Main build for an owned hero. isImprovable is stored even if hero is null. levelUpInfo
        /// chooses between a plain portrait and a level-up portrait. The setup calls after it read
        /// the hero and baseHero fields assigned here, so those assignments must come first.
        /// </summary>
        public void Build(Local.HeroProgress hero, bool isImprovable, Local.HeroProgress.LevelUpInfo levelUpInfo, bool isStatic)
        {
            this.isImprovable = isImprovable;

            if (hero == null)
            {
                Debug.LogError("HeroInfoWindow: BuildLocked failed : Argument 'hero' is null");
                return;
            }

            this.hero = hero;
            baseHero = hero.Settings;

            soulsSlider.Hero = hero;
            expSlider.Hero = hero;
            addToPartyButton.gameObject.SetActive(IsAfterReceive);
            // A null levelUpInfo means no level change to show, so the portrait only reflects
            // current progress.
            if (levelUpInfo == null)
            {
                heroPortrait.BuildActualHeroProgress(hero);
            }
            else
            {
                heroPortrait.BuildLevelUpInfo(hero, levelUpInfo, isStatic);
            }
            Localizer.LocalizeAndShow(heroTitleText, hero.Settings.ItemName);

            if (heroImprovingSection != null)
            {
                heroImprovingSection.SetUpLevelUp(hero, isImprovable);
            }

            SetUpAddToPartyButton(true);
            // Improvable heroes get interactive slots built from their items; otherwise the slots
            // show the settings' locked view.
            SetUpInventory(!isImprovable);
            // changed is false, so bonus animators go straight to their resting shown state
            // instead of playing the In transition.
            SetUpHeroSlotsInfo(false, false, true);
            SetUpAbilities(hero.Settings);
            SetUpEvolution();

            if (heroTransitionImage != null)
            {
                UI.HeroInfo.HeroPortrait.SetUpIcon(heroTransitionImage, hero.Settings, hero);
            }
            if (heroSilhouetteImage != null)
            {
                UI.HeroInfo.HeroPortrait.SetUpIcon(heroSilhouetteImage, hero.Settings, hero);
            }

            ShowUniqueHeroBlock();
        }

        /// <summary>
        /// The evolution button is enabled only in the hero list and the battle reward states;
        /// elsewhere it is disabled. Removing the listener before adding it keeps repeated builds
        /// from stacking duplicate handlers.
        /// </summary>
        private void SetUpEvolution()
        {
            switch (StateManager.CurrentState)
            {
                case StateManager.State.BattleReward:
                case StateManager.State.Heroes:
                case StateManager.State.BattleRewardPvP:
                case StateManager.State.BattleRewardEventPvP:
                    DisableUI.SetEnabled(evolutionButton.gameObject, true, false, false, false, true);

                    evolutionButton.onClick.RemoveListener(MakeEvolution);
                    evolutionButton.onClick.AddListener(MakeEvolution);
                    break;
                default:
                    DisableUI.SetEnabled(evolutionButton.gameObject, false, false, false, false, true);
                    break;
            }

            // The ability info button appears only for Common and Rare heroes, the same rarities
            // that get the extra name affix in SetUpAbilityName.
            if (hero.Settings.Rarity == Rarity.Common || hero.Settings.Rarity == Rarity.Rare)
            {
                abilityInfoButton.gameObject.SetActive(true);
                abilityInfoButton.onClick.RemoveListener(ShowAbilityInfo);
                abilityInfoButton.onClick.AddListener(ShowAbilityInfo);
            }
            else
            {
                abilityInfoButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Opens a separate ability info window for the current progress.
        /// </summary>
        private void ShowAbilityInfo()
        {
            var info = Instantiate(WindowPrefabs.Instance.abilityInfoWindow);
            info.Build(hero);
        }

        /// <summary>
        /// Does nothing while any EvolutionWindow is open. On confirm, UpgradeRarity returns the
        /// upgraded progress, or null, in which case nothing changes.
        /// </summary>
        public void MakeEvolution()
        {
            if (BaseWindow.AllWindows.Any(window => window is EvolutionWindow))
                return;

            var wind = Instantiate(WindowPrefabs.Instance.evolutionWindow);
            wind.Build(hero);
            wind.OnConfirm += () => {
                wind.Close();

                var newHero = Local.PlayerProgress.Instance.UpgradeRarity(hero);
                if (newHero != null)
                {
                    // Sliders switch to the new progress at once, while the rest of the window
                    // still shows the old hero until the delayed rebuild.
                    soulsSlider.Hero = newHero;
                    expSlider.Hero = newHero;

                    // Soft blocking keeps input off during the animation; the rebuild callback
                    // below unblocks it.
                    BlockGuiSoft();

                    // The border is looked up while hero still holds the old progress, so it is
                    // the indicator for the previous rarity.
                    var border = heroPortrait.GetRarityIndicator(hero.Settings.Rarity);
                    StartCoroutine(PlayEvolutionAnimation(
                        GetComponent<Animator>(),
                        border.GetComponent<Animator>(),
                        () => {
                            // Runs 0.7 s in: rebuilds from the upgraded hero with its last
                            // level-up info, shows the border and lifts the soft block. The second
                            // callback hides the border again at the 4.3 s mark.
                            Build(newHero, isImprovable, newHero.LastLevelUpInfo, false);
                            border.SetActive(true);
                            BlockGuiSoft(false);
                        },
                        () => {
                            border.SetActive(false);
                        }
                    ));
                }
            };
        }

        /// <summary>
        /// Shows the limited offer block only for a hero that is not normally buyable, that the
        /// player does not already own (matched by ProductId across squad and collection) and that
        /// has a bank lot.
        /// </summary>
        private void ShowUniqueHeroBlock()
        {
            if (baseHero.IsBuyable || (
                Local.PlayerProgress.Instance.HeroesInSquadAndCollection.FirstOrDefault(her => her.Settings.ProductId == baseHero.ProductId) != null))
                return;

            if (!BankItem.IsThereLotForUniqueHero(baseHero.Id))
                return;

            // Removing before adding keeps repeated builds from subscribing twice.
            BankItem.UniqueSkuUpdated -= UpdateUniqueHeroBlock;
            BankItem.UniqueSkuUpdated += UpdateUniqueHeroBlock;

            var uniqueHeroLot = MultitonBehaviour<object, Game.Settings.BankItemSettings>.AllInstances
               .FirstOrDefault(p => p.IsUniqueHeroItem && p.HeroesConverted.Contains(baseHero.Id));

            // Asks the server for the lot's remaining stock. The answer arrives through
            // UniqueSkuUpdated and is handled by UpdateUniqueHeroBlock.
            HAPClient.ClientBase<ClientProgress>.Instance.RequestProgressOfUniqueSku(uniqueHeroLot.Id);

            eventExpirationTime = uniqueHeroLot.DealExpirationUTCTime;
            uniqueHeroEventLimit = -1;
            uniqueHeroLimitTextPattern = Localization.Localizer.Instance.Localize("unique hero limit left");
            isUniqueHeroWindow = true;
            uniqueSkuBlock.SetActive(true);

            // Buying stays disabled until a stock update reports at least one unit.
            heroImprovingSection.EnableConfirmButton(false);
        }

        /// <summary>
        /// Stock handler. It does nothing unless the unique block is active, so updates that arrive
        /// after a purchase or close are ignored.
        /// </summary>
        private void UpdateUniqueHeroBlock()
        {
            if (!isUniqueHeroWindow)
                return;

            var uniqueHeroLot = MultitonBehaviour<object, Game.Settings.BankItemSettings>.AllInstances
               .FirstOrDefault(p => p.IsUniqueHeroItem && p.HeroesConverted.Contains(baseHero.Id));

            uniqueHeroEventLimit = BankItem.UniqueSkuInStockByIdGet(uniqueHeroLot.Id);

            // Stock of 0 or less (sold out) hides the block, calls Clicked and opens the "offer
            // ended" info window; any positive stock re-enables buying.
            if (uniqueHeroEventLimit < 1)
            {
                uniqueSkuBlock.SetActive(false);
                isUniqueHeroWindow = false;
                Clicked();
                var comingSoonWindow = Instantiate(WindowPrefabs.Instance.comingSoonHeroInfoWindow);
                comingSoonWindow.ShowUnqiueHeroEndedInfo();
            }
            else
            {
                uniqueSkuBlock.SetActive(true);
                isUniqueHeroWindow = true;
                heroImprovingSection.EnableConfirmButton(true);
            }
        }

        /// <summary>
        /// Runs every frame only while the unique offer block is active.
        /// </summary>
        private void Update()
        {
            if (!isUniqueHeroWindow)
                return;

            var timeUntilExpiration = eventExpirationTime - DateTime.UtcNow;

            // Once the expiration time has passed, it calls Clicked and opens the "offer ended"
            // info window.
            if (timeUntilExpiration.TotalSeconds.CompareTo(0.0) <= 0)
            {
                Clicked();
                var comingSoonWindow = Instantiate(WindowPrefabs.Instance.comingSoonHeroInfoWindow);
                comingSoonWindow.ShowUnqiueHeroEndedInfo();
            }
            else
            {
                // Countdown as days:hours:minutes:seconds with at least two digits each, so 1 day
                // 2 h 3 min 4 s shows "01:02:03:04". While the stock is not yet known (−1) or is
                // 0, both the time and the limit show as dashes.
                string strTimeUntilExpiration = uniqueHeroEventLimit > 0 ? string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}",
                    timeUntilExpiration.Days,
                    timeUntilExpiration.Hours,
                    timeUntilExpiration.Minutes,
                    timeUntilExpiration.Seconds) : "--:--:--:--";
                uniqueSkuTimerText.text = uniqueHeroEventLimit > 0 ? string.Format(uniqueHeroLimitTextPattern, strTimeUntilExpiration, uniqueHeroEventLimit) : string.Format(uniqueHeroLimitTextPattern, strTimeUntilExpiration, "-");
            }
        }

        /// <summary>
        /// Settings-only view for a hero the player does not own. SetUpInventory(true) and the
        /// locked branch of SetUpHeroSlotsInfo read only baseHero. SetUpAddToPartyButton(false)
        /// short-circuits before touching the hero field. The evolution button is not set up here.
        /// </summary>
        public void BuildLocked(HeroSettings hero, bool isBuyable = true)
        {
            isImprovable = isBuyable;

            if (hero == null)
            {
                Debug.LogError("HeroInfoWindow: BuildLocked failed : Argument 'hero' is null");
                return;
            }

            baseHero = hero;
            heroPortrait.BuildLocked(hero, null);
            Localizer.LocalizeAndShow(heroTitleText, hero.ItemName);

            if (heroImprovingSection != null)
            {
                heroImprovingSection.SetUpBuying(hero, isBuyable);
            }

            SetUpAddToPartyButton(false);
            SetUpInventory(true);
            SetUpHeroSlotsInfo(true, false, true);

            SetUpAbilities(hero);

            ShowUniqueHeroBlock();
        }

        // Инфо только о GUI
        public void BuildLocked(Local.HeroProgress hero, bool isEnemy)
        {
            if (hero == null)
            {
                Debug.LogError("HeroInfoWindow: BuildLocked failed : Argument 'hero' is null");
                return;
            }

            this.hero = hero;
            baseHero = hero.Settings;

            soulsSlider.Hero = hero;
            expSlider.Hero = hero;
            addToPartyButton.gameObject.SetActive(false);
            heroPortrait.BuildActualHeroProgress(hero);
            Localizer.LocalizeAndShow(heroTitleText, hero.Settings.ItemName);

            if (heroImprovingSection != null)
            {
                heroImprovingSection.SetUpLevelUp(hero, false);
            }

            // Slots that hold an item show it; empty ones fall back to the settings placeholder.
            SetUpInventoryForInfoOnly();
            SetUpHeroSlotsInfo(false, false, true);

            BlockSlots();

            SetUpAbilities(hero.Settings);

            abilityInfoButton.gameObject.SetActive(false);

            SetUpEvolution();

            if (heroTransitionImage != null)
            {
                UI.HeroInfo.HeroPortrait.SetUpIcon(heroTransitionImage, hero.Settings, hero);
            }
            if (heroSilhouetteImage != null)
            {
                UI.HeroInfo.HeroPortrait.SetUpIcon(heroSilhouetteImage, hero.Settings, hero);
            }

            ShowUniqueHeroBlock();
        }

        /// <summary>
        /// Receive mode: every button under the slots loses its listeners, and the add-to-party
        /// button is repurposed to call Clicked with the caller's text. The localizer is disabled
        /// so it does not overwrite that text.
        /// </summary>
        public void SetUpReceivingState(string confirmButtonText)
        {
            for (var idx = 0; idx < equipmentSlots.Count; idx++)
            {
                equipmentSlots[idx].GetComponentsInChildren<Button>().ToList().ForEach(
                    button => button.onClick.RemoveAllListeners());
            }

            addToPartyButton.gameObject.SetActive(true);
            addToPartyButton.onClick.RemoveAllListeners();
            addToPartyButton.onClick.AddListener(Clicked);

            addToPartyLabelLocalizer.enabled = false;
            addToPartyLabel.text = confirmButtonText;

            IsAfterReceive = true;
        }

        /// <summary>
        /// Rejects negative slot indices and opens at most one equipment window, judged by
        /// EquipmentWindow.Instance. Equipment changes flow back through OnInventoryChanged.
        /// </summary>
        public void OpenEquipmentWindow(ItemSettings.ItemType type, int slotIndex)
        {
            if (slotIndex < 0)
            {
                Debug.LogWarning("OpenEquipmentWindow failed : slotIndex < 0");
                return;
            }

            if (EquipmentWindow.Instance != null)
                return;

            var wind = Instantiate(WindowPrefabs.Instance.equipmentWindowPrefab);
            if (wind == null)
            {
                Debug.LogWarning("OpenEquipmentWindow failed : Instantiate(equipmentWindowPrefab) returned null");
                return;
            }

            wind.Build(hero, type, slotIndex);
            wind.EquipmentChanged += OnInventoryChanged;
        }

        /// <summary>
        /// Drops the stock subscription. Outside the hero list state it shows the collected-set
        /// dialog for the current-rarity settings of baseHero.
        /// </summary>
        public override void Close()
        {
            base.Close();
            BankItem.UniqueSkuUpdated -= UpdateUniqueHeroBlock;

            if (StateManager.CurrentState != StateManager.State.Heroes)
            {
                DialogWindows.HeroesSetCollectedWindow.Show(Local.PlayerProgress.Instance.GetCurrentRarityHeroSettings(baseHero));
            }
        }

        /// <summary>
        /// Rebuilds the slots as interactive and recomputes the bonuses with changed set, so the
        /// bonuses that differ play their In or Out transitions.
        /// </summary>
        private void OnInventoryChanged()
        {
            SetUpInventory(false);
            SetUpHeroSlotsInfo(false, true, true);
        }

        /// <summary>
        /// Shows as many slots as the settings inventory has entries and hides the rest: with 3
        /// entries and 5 slots, slots 0–2 are shown and 3–4 hidden. Unlocked slots are built from
        /// the progress items, locked ones from the settings.
        /// </summary>
        private void SetUpInventory(bool locked)
        {
            var count = baseHero.Inventory.Length;

            for (var idx = 0; idx < equipmentSlots.Count; idx++)
            {
                equipmentSlots[idx].gameObject.SetActive(idx < count);
            }

            if (!locked)
            {
                for (var idx = 0; idx < count; ++idx)
                {
                    equipmentSlots[idx].Build(this, hero.GetItemType(idx), hero.GetItem(idx), idx);
                }
            }
            else
            {
                for (var idx = 0; idx < count; ++idx)
                {
                    equipmentSlots[idx].BuildLocked(baseHero.Inventory[idx]);
                }
            }
        }

        /// <summary>
        /// Same visibility rule as SetUpInventory, but decided per slot by whether the progress
        /// holds an item there.
        /// </summary>
        private void SetUpInventoryForInfoOnly()
        {
            var count = baseHero.Inventory.Length;

            for (var idx = 0; idx < equipmentSlots.Count; idx++)
            {
                equipmentSlots[idx].gameObject.SetActive(idx < count);
            }

            for (var idx = 0; idx < count; ++idx)
            {
                var item = hero.GetItem(idx);
                if (hero.HasItem(item))
                {
                    equipmentSlots[idx].Build(this, hero.GetItemType(idx), item, idx);
                }
                else
                {
                    equipmentSlots[idx].BuildLocked(baseHero.Inventory[idx]);
                }
            }
        }

        /// <summary>
        /// locked shows only base defence from settings. Otherwise the items are split into armor
        /// (the last armor found wins) and the others in slot order. Each non-armor item drives one
        /// bonus label, image and animator. changed marks a refresh after an equipment edit, and
        /// isAnimated controls whether animators are touched.
        /// </summary>
        private void SetUpHeroSlotsInfo(bool locked, bool changed, bool isAnimated)
        {
            if (locked)
            {
                if (bonusHeroDefenceText != null)
                {
                    bonusHeroDefenceText.gameObject.SetActive(false);
                }

                if (bonusesAnimators != null)
                {
                    // In the locked view only animators 1 and 2 are hidden; index 0 (armor) and
                    // any beyond 2 are left as they are.
                    if (bonusesAnimators.Count > 1 && bonusesAnimators[1] != null)
                    {
                        bonusesAnimators[1].gameObject.SetActive(false);
                    }

                    if (bonusesAnimators.Count > 2 && bonusesAnimators[2] != null)
                    {
                        bonusesAnimators[2].gameObject.SetActive(false);
                    }
                }

                heroDefenceText.text = baseHero.BaseDefense.ToString();

                return;
            }

            var isArmor = false;

            Local.ItemProgress armor = null;
            var things = new List<Local.ItemProgress>();
            for (int idx = 0, count = hero.GetItemsCount(); idx < count; ++idx)
            {
                if (hero.GetItemType(idx) == ItemSettings.ItemType.Armor)
                {
                    isArmor = true;
                    armor = hero.GetItem(idx);
                }
                else
                {
                    things.Add(hero.GetItem(idx));
                }
            }

            // setup text
            bonusHeroDefenceText.gameObject.SetActive(true);
            // Total defence is base plus armor plus item defence: 10 + 5 + 2 shows "17".
            heroDefenceText.text = (hero.Defense + hero.ArmorDefense + hero.ThingDefense).ToString();
            if (isArmor)
            {
                if (armor != null)
                {
                    bonusHeroDefenceText.enabled = true;
                    // Custom format "(+#)" turns 5 into "(+5)"; for 0 the # prints no digit,
                    // giving "(+)". valueChanged is true only on a change refresh whose text
                    // differs from the previous one.
                    string bonusTextNew = hero.ArmorDefense.ToString("(+#)");
                    bool valueChanged = changed && !bonusTextNew.Equals(bonusHeroDefenceText.text);
                    bonusHeroDefenceText.text = bonusTextNew;

                    // do the same but for armor animators
                    if (isAnimated)
                    {
                        PlayBonusAnimation(bonusesAnimators[0], true, changed, valueChanged);
                    }
                }
                else
                {
                    bonusHeroDefenceText.enabled = false;

                    // do the same but for armor animators
                    if (isAnimated)
                    {
                        PlayBonusAnimation(bonusesAnimators[0], false, changed);
                    }
                }
            }

            // Animator 0 belongs to armor, so at most Count − 1 items get bonus displays: 4 items
            // with 3 animators show 2.
            int thingsCount = Mathf.Min(things.Count, bonusesAnimators.Count - 1);
            for (var i = 0; i < thingsCount; i++)
            {
                var thing = things[i];
                var bonusAnimator = bonusesAnimators[i + 1];
                var bonusText = bonusesLabels[i];
                var bonusImage = bonusesImages[i];

                // item slot is empty
                if (thing == null)
                {
                    // An emptied slot that is still visible plays its hide transition; otherwise
                    // the animator is simply deactivated.
                    if (isAnimated)
                    {
                        if (changed && bonusAnimator.gameObject.activeSelf)
                        {
                            PlayBonusAnimation(bonusAnimator, false, true);
                        }
                        else
                        {
                            bonusAnimator.gameObject.SetActive(false);
                        }
                    }

                    continue;
                }

                // item is exists
                // EquipmentType = "Weapon" or "Thing"
                // set image from Effects[0].ImageFileName
                // set label from Effects[0].Formatting

                string bonusImagePath = null;
                int bonusValue = 0;
                string bonusTextOld = bonusText.text;
                bool valueChanged = false;

                // Weapons use the "WeaponDamage" effect icon and their current value formatted
                // "+#". Other items take their first effect: its value formula is evaluated with
                // the item as context, passed through ModifyValue and made non-negative. An item
                // without effects keeps value 0 and leaves the label and icon untouched.
                if (thing.Settings.Type == ItemSettings.ItemType.Weapon)
                {
                    bonusImagePath = "WeaponDamage";
                    bonusValue = thing.CurrentValue;
                    bonusText.text = thing.CurrentValue.ToString("+#");
                }
                else
                {
                    var effect = thing.Settings.Effects.FirstOrDefault();
                    if (effect != null)
                    {
                        bonusImagePath = effect.ImageFileName;
                        var valueFormula = effect.ValueFormula;
                        bonusValue = Mathf.Abs(effect.ModifyValue(valueFormula != null ? FormulaManager.GetFormula(valueFormula, null, null, null, null, thing).ValueInt : 0));
                        bonusText.text = string.Format(effect.Formatting, bonusValue);
                    }
                }

                // Comparing against the text from before this refresh makes an edited item with a
                // new value replay its In transition.
                if (changed && !bonusTextOld.Equals(bonusText.text))
                {
                    valueChanged = true;
                }

                // process icon
                if (bonusImagePath != null)
                {
                    bonusImage.sprite = GameObjectsImagesUtils.LoadEffectIcon(bonusImagePath);
                }

                // process animations
                if (bonusValue == 0)
                {
                    continue;
                }

                if (isAnimated)
                {
                    bonusAnimator.gameObject.SetActive(true);
                    PlayBonusAnimation(bonusAnimator, true, changed, valueChanged);
                }
            }

            // disable unused slots
            if (isAnimated)
            {
                // Animators after the used ones are hidden: with thingsCount 2, indices 3 onward
                // are deactivated.
                for (var i = thingsCount + 1; i < bonusesAnimators.Count; i++)
                {
                    bonusesAnimators[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Deferred to the end of the frame and then until the window is active, so the animator
        /// states it reads are current. Showing plays In when changed and the animator sits in
        /// Empty (or forceChanged is set); otherwise it plays Stop. Hiding plays Out only when
        /// changed and the animator sits in Stop; otherwise it plays Empty.
        /// </summary>
        private void PlayBonusAnimation(Animator animator, bool showing, bool changed, bool forceChanged = false)
        {
            Coroutiner.InvokeAtEndOfFrame(() =>
            {
                Coroutiner.InvokeAfter(() => IsWindowActive, () =>
                {
                    if (animator != null)
                    {
                        if (showing)
                        {
                            animator.Play((changed && (animator.GetCurrentAnimatorStateInfo(0).IsName(bonusesAnimEmpty) || forceChanged))
                                ? bonusesAnimIn
                                : bonusesAnimStop, 0);
                        }
                        else
                        {
                            animator.Play((changed && animator.GetCurrentAnimatorStateInfo(0).IsName(bonusesAnimStop))
                                    ? bonusesAnimOut
                                    : bonusesAnimEmpty, 0);

                            if (animator != bonusesAnimators[0])
                            {
                                // hiding effect animator
                                Coroutiner.InvokeAtEndOfFrame(() =>
                                {
                                    // Fade and deactivate after 0.7 × the new state's length: a 1
                                    // s Out state hides after 0.7 s. Alpha is reset to 1
                                    // afterwards so the next show is visible.
                                    float animLength = EVOLUTION_WINDOW_UPDATE_DELAY * animator.GetCurrentAnimatorStateInfo(0).length;
                                    var canvasGroup = animator.GetComponentInChildren<CanvasGroup>();
                                    if (canvasGroup != null)
                                    {
                                        Coroutiner.StartCoroutine(HideCanvasGroup(canvasGroup, animLength));
                                    }
                                    Coroutiner.InvokeAfterDelay(animLength, () =>
                                    {
                                        if (animator != null)
                                        {
                                            animator.gameObject.SetActive(false);
                                        }

                                        if (canvasGroup != null)
                                        {
                                            canvasGroup.alpha = 1.0f;
                                        }
                                    });
                                });
                            }
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Timeline: play the window state, wait 0.7 s, rebuild, play the border state, wait 3.6 s,
        /// return the window to idle, then run the completion callback. The rebuild callback and
        /// the border state only run when both animators are present.
        /// </summary>
        private IEnumerator PlayEvolutionAnimation(Animator windowAnimator, Animator borderAnimator, Action onWindowRebuild = null, Action onAnimationComplete = null)
        {
            if(windowAnimator != null && borderAnimator != null)
            {
                windowAnimator.Play(EVOLUTION_ANIMATION_STATE);
                yield return new WaitForSeconds(EVOLUTION_WINDOW_UPDATE_DELAY);

                if(onWindowRebuild != null)
                {
                    onWindowRebuild();
                }

                borderAnimator.Play(EVOLUTION_BORDER_ANIMATION_STATE);
            }

            yield return new WaitForSeconds(EVOLUTION_ANIMATION_DURATION - EVOLUTION_WINDOW_UPDATE_DELAY);

            windowAnimator.Play(WINDOW_IDLE_STATE);

            if(onAnimationComplete != null)
            {
                onAnimationComplete();
            }

            yield return null;
        }

        private IEnumerator HideCanvasGroup(CanvasGroup canvasGroup, float animationTime)
        {
            float time = 0;
            // Uses unscaled time, so the fade still runs when the time scale is 0.
            while ((time += Time.unscaledDeltaTime) < animationTime)
            {
                yield return null;
                if (canvasGroup != null)
                {
                    // Cosine easing on time / duration: halfway, (1 − cos(π/2)) / 2 = 0.5, so
                    // alpha is 0.5. The alpha ends at exactly 0 after the loop.
                    canvasGroup.alpha = Mathf.Lerp(1.0f, 0, (1.0f - Mathf.Cos(time / animationTime * Mathf.PI)) / 2f);
                }
            }

            if (canvasGroup != null)
            {
                canvasGroup.alpha = 0;
            }
        }

        /// <summary>
        /// Fills the ability icon, name, description, mana cost, effect icon and effect value from
        /// the settings' active ability.
        /// </summary>
        private void SetUpAbilities(HeroSettings heroBase)
        {
            abilityIcon.sprite = GameObjectsImagesUtils.LoadAbilityIcon(heroBase.AbilityActive.ImageFileName);

            SetUpAbilityName(abilityNameText, heroBase.AbilityActive.ItemName, heroBase.Rarity);

            Localizer.LocalizeAndShow(abilityDescriptionText, heroBase.AbilityActive.Description);

            abilityPriceText.text = GetAbilityCost(heroBase).ToString();

            SetAbilityIcon(heroBase.AbilityActive);
            SetUpAbilityEffectValue(heroBase);
        }

        /// <summary>
        /// Common and Rare heroes get a localized "neophyte" suffix after a space; other rarities
        /// show the plain localized name.
        /// </summary>
        public static void SetUpAbilityName(Text text, string itemName, Rarity rarity)
        {
            string abilityName = Localizer.Instance.Localize(itemName);
            // adding affix for common and rare heroes
            switch (rarity)
            {
                case Rarity.Common:
                case Rarity.Rare:
                    abilityName += " " + Localizer.Instance.Localize("neophyte");
                    break;
            }
            text.text = abilityName;
        }

        /// <summary>
        /// Evaluates the mana cost formula against the player's progress. Any exception is logged
        /// and the cost shown is 0.
        /// </summary>
        public static int GetAbilityCost(HeroSettings hero)
        {
            try
            {
                var formula = FormulaManager.GetFormula(hero.AbilityActive.ManaCost, null, null, null, Local.PlayerProgress.Instance, null);
                return formula.ValueInt;
            }
            catch (Exception ex)
            {
                Debug.LogError("HeroInfoWindow: " + ex.Message);
            }

            return 0;
        }

        /// <summary>
        /// The effect formula is evaluated with the window's progress field as context, not the
        /// settings parameter. When the ability has no effect, the text is cleared.
        /// </summary>
        private void SetUpAbilityEffectValue(HeroSettings hero)
        {
            var abilityEffect = hero.AbilityActive.Effects.FirstOrDefault();
            if (abilityEffect != null)
            {
                var valueFormula = abilityEffect.ValueFormula;
                var effectValue = Mathf.Abs(abilityEffect.ModifyValue(valueFormula != null ? FormulaManager.GetFormula(valueFormula, this.hero, null, null, null, null).ValueInt : 0));
                abilityEffectValueText.text = string.Format(abilityEffect.Formatting, effectValue);
            }
            else
            {
                abilityEffectValueText.text = string.Empty;
            }
        }

        /// <summary>
        /// When the ability has no effects, the previous sprite stays in place.
        /// </summary>
        private void SetAbilityIcon(Ability ability)
        {
            var effect = ability.Effects.FirstOrDefault();
            if (effect != null)
            {
                abilityEffectIcon.sprite = GameObjectsImagesUtils.LoadEffectIcon(effect.ImageFileName);
            }
        }

        /// <summary>
        /// Unblocks the slots and opens the upgrade window. The preview progress is a throwaway
        /// copy with the same experience and level but no items; adding its TargetExp produces a
        /// LastLevelUpInfo for the next level without touching the real hero.
        /// </summary>
        private void OnLevelUpClick()
        {
            BlockSlots(false);

            var wind = Instantiate(WindowPrefabs.Instance.heroUpgrade);
            if (wind == null)
            {
                Debug.LogWarning("HeroUpgrade failed : Instantiate(heroUpgrade) returned null");
                return;
            }

            var prevHero = new Local.HeroProgress(
                hero.Settings, hero.Expirience, hero.CurrentLevel, new Local.ItemProgress[0], 0, Local.PlayerProgress.Instance);
            prevHero.Expirience += prevHero.TargetExp;

            wind.Build(hero, prevHero.LastLevelUpInfo);

            // Confirming runs LevelUp; closing the window in any way refreshes the portrait from
            // the real hero.
            wind.OnConfirm += LevelUp;
            wind.Closed += () => this.HeroPortrait.BuildActualHeroProgress(hero); // после окошка апгрейда обновляет хп
        }

        /// <summary>
        /// When diamonds are short, the dialog offers diamond packs. On success it reopens the
        /// upgrade window rather than applying the level directly.
        /// </summary>
        private void LevelUp()
        {
            if (Local.PlayerProgress.Instance.Diamond < hero.NextLevelUpPrice)
            {
                BuyDiamondPackDialog.ShowForExpansiveAction(hero.NextLevelUpPrice, isOk =>
                {
                    if (isOk)
                        OnLevelUpClick();
                }, BuyDiamondPackDialog.ShowType.Other);
            }
            else
            {
                ApplyLevelUpAction();
            }
        }

        /// <summary>
        /// Rechecks the balance, then spends NextLevelUpPrice diamonds, adds TargetExp, saves and
        /// reports the level. The window is rebuilt as improvable with the level-up info. If the
        /// level rose, the slots stay blocked while the experience animation plays.
        /// </summary>
        private void ApplyLevelUpAction()
        {
            if (Local.PlayerProgress.Instance.Diamond >= hero.NextLevelUpPrice)
            {
                Local.PlayerProgress.Instance.Diamond -= hero.NextLevelUpPrice;

                hero.Expirience += hero.TargetExp;

                Local.PlayerProgress.Instance.Save();

                GameAnalyticsTracker.ObtainedHeroLevel(hero.Settings.Id, hero.CurrentLevel, GameAnalyticsTracker.ObtainType.Bought);

                Build(hero, true, hero.LastLevelUpInfo, false);

                if (hero != null && hero.LastLevelUpInfo != null && hero.LastLevelUpInfo.PreviousLevel < hero.CurrentLevel)
                {
                    BlockSlots();
                    this.HeroPortrait.PlayExpAnimation(false);
                    // Removing before adding keeps the finish handler attached only once.
                    this.HeroPortrait.AnimationFinished -= OnLevelUpAnimationFinished;
                    this.HeroPortrait.AnimationFinished += OnLevelUpAnimationFinished;
                }
            }
        }

        /// <summary>
        /// One-shot handler that detaches itself first. It shows the level-up result window, and
        /// only that window's Closed callback refreshes the portrait and unblocks the slots.
        /// Without level-up info, it only refreshes the portrait.
        /// </summary>
        private void OnLevelUpAnimationFinished(Local.HeroProgress hero)
        {
            this.HeroPortrait.AnimationFinished -= OnLevelUpAnimationFinished;
            if (hero != null && hero.LastLevelUpInfo != null)
            {
                var wind = Instantiate(WindowPrefabs.Instance.levelUpWindowPrefab);
                if (wind == null)
                {
                    Debug.LogWarning("OpenLevelUpWindow failed : Instantiate(levelUpWindowPrefab) returned null");
                    return;
                }
                wind.Build(hero, hero.LastLevelUpInfo);
                wind.Closed += () => {
                    // после окошка с описанием результата апгрейда обновляет хп
                    this.HeroPortrait.BuildActualHeroProgress(hero);
                    BlockSlots(false);
                };
            }
            else
            {
                this.HeroPortrait.BuildActualHeroProgress(hero);
            }
        }

        /// <summary>
        /// A hero that is neither buyable nor on a unique lot gets the "coming soon" window.
        /// Without an initialized store product list, the no-connection window opens instead.
        /// During the purchase, canClose is false, so CanClose refuses closing until OnSucceeded or
        /// OnFailed.
        /// </summary>
        private void OnBuyClick()
        {
            if (!baseHero.IsBuyable && !BankItem.IsThereLotForUniqueHero(baseHero.Id))
            {
                var comingSoonWindow = Instantiate(WindowPrefabs.Instance.comingSoonHeroInfoWindow);
                comingSoonWindow.ShowUnqiueHeroInfo();
                return;
            }

            Debug.Log("OnBuyClick...");

            if (!InApps.Store.IsProductListInitialized)
            {
                var wind = Instantiate(WindowPrefabs.Instance.noConnectionWindowPrefab);
                wind.ShowNoConnection();
                return;
            }

            canClose = false;

            Local.PlayerProgress.Instance.Buy(baseHero.ProductId, OnSucceeded, OnFailed);
        }

        private void OnFailed(string productId)
        {
            Debug.Log("Buy failed.");
            canClose = true;
        }

        /// <summary>
        /// Restores closing, clears the unique offer block and raises HeroUnlocked with the bought
        /// settings.
        /// </summary>
        private void OnSucceeded(string productId)
        {
            Debug.Log("Buy successed.");
            canClose = true;

            if (isUniqueHeroWindow)
            {
                isUniqueHeroWindow = false;
                uniqueSkuBlock.SetActive(false);
            }

            HeroUnlocked(baseHero);
        }

        /// <summary>
        /// Shown for an unlocked hero outside the party, with no hero tutorial pending, in the hero
        /// list state, or whenever IsAfterReceive is set. Because of &amp;&amp;, an unlocked false
        /// skips the party check on the hero field.
        /// </summary>
        private void SetUpAddToPartyButton(bool isHeroUnlocked)
        {
            bool isNeedShow = (isHeroUnlocked && !Local.PlayerProgress.Instance.Squad.IsHeroInParty(hero) && TutorialHeroes.NeedShow == TutorialHeroes.TutorialType.None
                && StateManager.CurrentState == StateManager.State.Heroes) || IsAfterReceive;
            addToPartyButton.gameObject.SetActive(isNeedShow);
            if (isNeedShow)
            {
                addToPartyButton.onClick.RemoveListener(TryAddHeroToParty);
                addToPartyButton.onClick.AddListener(TryAddHeroToParty);
            }
        }

        /// <summary>
        /// Raises AddToParty for the current progress and then closes.
        /// </summary>
        private void TryAddHeroToParty()
        {
            AddToParty(hero);
            Close();
        }

        /// <summary>
        /// Each event starts with an empty handler, so raising it never needs a null check.
        /// </summary>
        public event System.Action<HeroSettings> HeroUnlocked = hero => { };
        public event System.Action<Local.HeroProgress> AddToParty = hero => { };
        public event Action Shown = () => { };

        private void OnShow()
        {
            Shown();
        }

        private bool canClose = true;
        /// <summary>
        /// Closing needs both this window's purchase flag and the base class's own condition.
        /// </summary>
        protected override bool CanClose()
        {
            return canClose && base.CanClose();
        }

        /// <summary>
        /// Soft blocking toggles each registered blocking element through DisableUI and the
        /// improving section, without calling the base BlockGui.
        /// </summary>
        public void BlockGuiSoft(bool block = true)
        {
            foreach( var btn in ButtonsToBlock )
                DisableUI.SetEnabled(btn, !block, false, true);
            if (heroImprovingSection != null)
            {
                heroImprovingSection.BlockGUI(block);
            }
        }

        public override void BlockGui(bool block = true)
        {
            base.BlockGui(block);

            if (heroImprovingSection != null)
            {
                heroImprovingSection.BlockGUI(block);
            }
        }

        /// <summary>
        /// Blocks or unblocks every non-null equipment slot.
        /// </summary>
        public void BlockSlots(bool block = true)
        {
            if (equipmentSlots == null)
                return;

            foreach (var slot in equipmentSlots.Where(slot => slot != null))
            {
                slot.BlockGUI(block);
            }
        }

        public override bool CanOverlapOtherWindows
        {
            get { return true; }
        }
        /// <summary>
        /// Hides other windows only when no treasury chest animation is playing and the game is not
        /// in the portal state.
        /// </summary>
        public override bool CanHideOtherWindows
        {
            get
            {
                return !TreasuryChestSlot.isAnimPlaying && StateManager.CurrentState != StateManager.State.Portal;
            }
        }
    }
}
