/*
 * Maps each window to a name under Resources/windowPrefabs, loads the WindowPrefabLoader stored
 * there on demand, and asks it for the window object as the requested type. Every typed property
 * goes through WindowFromLoader, which keeps results in a dictionary keyed only by that name.
 * CacheWindow fills the same dictionary ahead of time, and ClearCache empties it. The class is a
 * singleton from AbstractSingletonBehaviour, whose Instance creates a GameObject kept across scene
 * loads, so cached entries outlive scenes until ClearCache is called.
 */
using System.Collections.Generic;
using UI.BattleReward.LevelUp;
using UI.DialogWindows;
using UI.PvE_map;
using UnityEngine;
using UI.Inventory;
using GameEvent;
using UI.HeroInfo;
using UI.Reforge;

namespace UI
{
    /// <summary>
    /// Reach it through Instance. The base getter creates it on a new GameObject named
    /// "WindowPrefabs" from SingletonName and keeps that object across scene loads, because
    /// CanDestroyOnSceneReloading is not overridden here.
    /// </summary>
    public class WindowPrefabs : AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>
    {
        /// <summary>
        /// Each value is the asset name loaded as "windowPrefabs/" + value. The value, not the
        /// field name, is what must match the resource, e.g. "loaderLockedHeroSlot" for
        /// loaderLockedHeroSlotInfo.
        /// </summary>
        private string loaderHeroInfo = "loaderHeroInfo";
        private string loaderEquipment = "loaderEquipment";
        private string loaderEquipmentItem = "loaderEquipmentItem";
        private string loaderLevelUp = "loaderLevelUp";
        private string loaderRankUp = "loaderRankUp";
        private string loaderNoConnection = "loaderNoConnection";
        private string loaderUniversalConfirm = "loaderUniversalConfirm";
        private string loaderUniversalSimpleConfirm = "loaderUniversalSimpleConfirm";
        private string loaderFullTreasuryWithSlotBuy = "loaderFullTreasuryWithSlotBuy";
        private string loaderTextDialog = "loaderTextDialog";
        private string loaderNoAdsDialog = "loaderNoAdsDialog";
        private string loaderConfirmBuyHeroDialog = "loaderConfirmBuyHeroDialog";
        private string loaderBuyCurrencyConfirm = "loaderBuyCurrencyConfirm";
        private string loaderBuyPackConfirm = "loaderBuyPackConfirm";
        private string loaderNotEnoughLifesDialog = "loaderNotEnoughLifesDialog";
        private string loaderReforge = "loaderReforge";
        private string loaderNewItem = "loaderNewItem";
        private string loaderSettings = "loaderSettings";
        private string loaderSettingsIOS = "loaderSettingsIOS";
        private string loaderLanguageSettings = "loaderLanguageSettings";
        private string loaderBattleSettings = "loaderBattleSettings";
        private string loaderPlayerInfo = "loaderPlayerInfo";
        private string loaderUniversalReward = "loaderUniversalReward";
        private string loaderInventoryItemInfo = "loaderInventoryItemInfo";
        private string loaderTutorialPanel = "loaderTutorialPanel";
        private string loaderLockedHeroSlotInfo = "loaderLockedHeroSlot";
        /// <summary>
        /// The resource name carries a "Window" suffix that the field name lacks.
        /// </summary>
        private string loaderUnlockNewArea = "loaderUnlockNewAreaWindow";
        private string loaderEventNotificationWindow = "loaderEventNotificationWindow";
        private string loaderQuitWarning = "loaderQuitWarning";
        private string loaderUpdateAlert = "loaderUpdateAlert";
        private string loaderEquipmenLockedInfoWindow = "loaderEquipmentLockedInfoWindow";
        private string loaderWaitingForConnectionWindow = "loaderWaitingForConnectionWindow";
        private string loaderComingSoonHeroInfoWindow = "loaderComingSoonHeroInfoWindow";
        private string loaderBuyEventAttempsWindow = "loaderBuyEventAttempsWindow";
        private string loaderBuySlotWindow = "loaderBuySlotWindow";
        private string loaderBuyChestWindow = "loaderBuyChestWindow";
        private string loaderDummyEventShowerWindow = "loaderDummyEventShowerWindow";
        private string loaderEventNotAvailableDialog = "loaderEventNotAvailableDialog";
        private string loaderRatingWindow = "loaderRatingWindow";
        private string loaderAboutWindow = "loaderAboutWindow";
        private string loaderHeroUpgrade = "loaderHeroUpgrade";
        private string loaderInventoryLockedSlot = "loaderInventoryLockedSlot";
        private string loaderNotEnoughLifesPart = "loaderNotEnoughLifesPart";
        private string loaderNotEnoughCoinsWithBuy = "loaderNotEnoughCoinsWithBuy";
        private string loaderNotEnoughDiamondsWithBuy = "loaderNotEnoughDiamondsWithBuy";
        private string loaderNoMoreArea = "loaderNoMoreArea";
        private string loaderSellItem = "loaderSellItem";
        private string loaderChestOpenConfirm = "loaderChestOpenConfirm";
        private string loaderHeroReward = "loaderHeroReward";
        private string loaderRewardCoinPack = "loaderRewardCoinPack";
        private string loaderRewardCoins = "loaderRewardCoins";
        private string loaderRewardDiamondPack = "loaderRewardDiamondPack";
        private string loaderRewardDiamonds = "loaderRewardDiamonds";
        private string loaderRewardBattleSquadSlot = "loaderRewardBattleSquadSlot";
        private string loaderRewardBattleMap = "loaderRewardBattleMap";
        private string loaderRewardBattlePvp = "loaderRewardBattlePvp";
        private string loaderRewardBattlePortal = "loaderRewardBattlePortal";
        private string loaderRewardChest = "loaderRewardChest";
        private string loaderTreasureChestWarning = "loaderTreasureChestWarning";
        private string loaderHeoresSetCollectedWindow = "loaderHeoresSetCollectedWindow";
        private string loaderEvolutionWindow = "loaderEvolutionWindow";
        private string loaderAbilityInfoWindow = "loaderAbilityInfoWindow";
        private string loaderGameState = "loaderGameState";
        private string loaderReceiveCurrencyGoldDialog = "loaderReceiveCurrencyGoldDialog";
        private string loaderReceiveCurrencyDiamondDialog = "loaderReceiveCurrencyDiamondDialog";
        private string loaderDailyBonus = "loaderDailyBonus";
        private string loaderBattleInfo = "loaderBattleInfo";

        /// <summary>
        /// Keyed by loader name only, not by type. Values are whatever GetWindowPrefabAsType
        /// returned, which can be null. Object here is UnityEngine.Object, since System is not
        /// imported.
        /// </summary>
        private Dictionary<string, Object> cache = new Dictionary<string, Object>();

        /// <summary>
        /// Each getter loads on first read and then returns the cached entry for the cost of one
        /// dictionary lookup. A missing loader gives null, and the load is tried again on every
        /// read.
        /// </summary>
        public BattleInfo.BattleInfoWindow battleInfoWindowPrefab { get { return WindowFromLoader<BattleInfo.BattleInfoWindow>(loaderBattleInfo); } }
        /// <summary>
        /// Despite "New" in the property name, this reads the same "loaderHeroInfo" entry that
        /// CacheHeroInfoWindow fills.
        /// </summary>
        public HeroInfoWindow heroInfoWindowNewPrefab { get { return WindowFromLoader<HeroInfoWindow>(loaderHeroInfo); } }
        public EquipmentWindow equipmentWindowPrefab { get { return WindowFromLoader<EquipmentWindow>(loaderEquipment); } }
        public EquipmentItemWindow equipmentItemWindowPrefab { get { return WindowFromLoader<EquipmentItemWindow>(loaderEquipmentItem); } }
        public LevelUpWindow levelUpWindowPrefab { get { return WindowFromLoader<LevelUpWindow>(loaderLevelUp); } }
        public RankUpWindow rankUpWindowPrefab { get { return WindowFromLoader<RankUpWindow>(loaderRankUp); } }
        public ConnectionLostInfoWindow noConnectionWindowPrefab { get { return WindowFromLoader<ConnectionLostInfoWindow>(loaderNoConnection); } }
        /// <summary>
        /// universalConfirmWindowPrefab and universalSimpleConfirmWindowPrefab share a type but use
        /// different names, so they are separate cache entries and can return different objects.
        /// </summary>
        public UniversalConfirmDialog universalConfirmWindowPrefab { get { return WindowFromLoader<UniversalConfirmDialog>(loaderUniversalConfirm); } }
        public UniversalConfirmDialog universalSimpleConfirmWindowPrefab { get { return WindowFromLoader<UniversalConfirmDialog>(loaderUniversalSimpleConfirm); } }
        public TreasuryFullWarningWithBuySlot fullTreasuryWarningWithSlotBuy { get { return WindowFromLoader<TreasuryFullWarningWithBuySlot>(loaderFullTreasuryWithSlotBuy); } }
        public TextDialog textDialogPrefab { get { return WindowFromLoader<TextDialog>(loaderTextDialog); } }
        public NoAdsDialog noAdsDialogPrefab { get { return WindowFromLoader<NoAdsDialog>(loaderNoAdsDialog); } }
        public ConfirmBuyHeroDialog confirmBuyHeroDialogPrefab { get { return WindowFromLoader<ConfirmBuyHeroDialog>(loaderConfirmBuyHeroDialog); } }
        public ConfirmBuyCurrencyDialog confirmBuyCurrencyDialogPrefab { get { return WindowFromLoader<ConfirmBuyCurrencyDialog>(loaderBuyCurrencyConfirm); } }
        public ConfirmBuyPackDialog confirmBuyPackDialogPrefab { get { return WindowFromLoader<ConfirmBuyPackDialog>(loaderBuyPackConfirm); } }
        /// <summary>
        /// notEnoughLifesDialogPrefab and notEnoughLifes below use different names and types, so
        /// they are unrelated cache entries.
        /// </summary>
        public NotEnoughLifes notEnoughLifesDialogPrefab { get { return WindowFromLoader<NotEnoughLifes>(loaderNotEnoughLifesDialog); } }
        public ReforgeEquipmentWindow reforgeWindowPrefab { get { return WindowFromLoader<ReforgeEquipmentWindow>(loaderReforge); } }
        public NewItemWindow newItemWindowPrefab { get { return WindowFromLoader<NewItemWindow>(loaderNewItem); } }
        public LanguageHubWindow languageSettingsPrefab { get { return WindowFromLoader<LanguageHubWindow>(loaderLanguageSettings); } }
        /// <summary>
        /// Several windows come back as SimpleWindow, and the name alone decides which resource is
        /// loaded.
        /// </summary>
        public SimpleWindow settingsPrefab { get { return WindowFromLoader<SimpleWindow>(loaderSettings); } }
        /// <summary>
        /// The getter does not check the platform; the caller picks between settingsPrefab and
        /// settingsPrefabIOS.
        /// </summary>
        public SimpleWindow settingsPrefabIOS { get { return WindowFromLoader<SimpleWindow>(loaderSettingsIOS); } }
        public SimpleWindow battleSettingsPrefab { get { return WindowFromLoader<SimpleWindow>(loaderBattleSettings); } }
        public SimpleWindow playerInfo { get { return WindowFromLoader<SimpleWindow>(loaderPlayerInfo); } }
        public UniversalRewardWindow universalRewardWindow { get { return WindowFromLoader<UniversalRewardWindow>(loaderUniversalReward); } }
        /// <summary>
        /// This entry is also filled ahead of time by CacheInventoryItemInfoWindow.
        /// </summary>
        public InventoryItemInfoWindow inventoryItemInfoWindow { get { return WindowFromLoader<InventoryItemInfoWindow>(loaderInventoryItemInfo); } }
        public TutorialPanel tutorialPanel { get { return WindowFromLoader<TutorialPanel>(loaderTutorialPanel); } }
        public LockedHeroInfoDialog lockedHeroInfoInfoDialog { get { return WindowFromLoader<LockedHeroInfoDialog>(loaderLockedHeroSlotInfo); } }
        public UnlockNewAreaWindow unlockNewAreaWindow { get { return WindowFromLoader<UnlockNewAreaWindow>(loaderUnlockNewArea); } }
        public EventNotificationScreen eventNotificationWindow { get { return WindowFromLoader<EventNotificationScreen>(loaderEventNotificationWindow); } }
        /// <summary>
        /// quitWarning, equipmentLockedInfoWindowDialog and dailyBonus are further SimpleWindow
        /// getters, told apart only by name.
        /// </summary>
        public SimpleWindow quitWarning { get { return WindowFromLoader<SimpleWindow>(loaderQuitWarning); } }
        public OldVersionAlertDialog updateAlert { get { return WindowFromLoader<OldVersionAlertDialog>(loaderUpdateAlert); } }
        public SimpleWindow equipmentLockedInfoWindowDialog { get { return WindowFromLoader<SimpleWindow>(loaderEquipmenLockedInfoWindow); } }
        public WaitingForConnectionWindow waitingForConnectionWindow { get { return WindowFromLoader<WaitingForConnectionWindow>(loaderWaitingForConnectionWindow); } }
        public ComingSoonDialog comingSoonHeroInfoWindow { get { return WindowFromLoader<ComingSoonDialog>(loaderComingSoonHeroInfoWindow); } }
        public NotEnoughEventAttempt buyEventAttempsWindow { get { return WindowFromLoader<NotEnoughEventAttempt>(loaderBuyEventAttempsWindow); } }
        public BuySlotDialog buySlotWindow { get { return WindowFromLoader<BuySlotDialog>(loaderBuySlotWindow); } }
        public BuyChestDialog buyChestWindow { get { return WindowFromLoader<BuyChestDialog>(loaderBuyChestWindow); } }
        public EventRewardWindowShower dummyEventShowerWindow { get { return WindowFromLoader<EventRewardWindowShower>(loaderDummyEventShowerWindow); } }
        public EventNotAvailableDialog eventNotAvailableDialog { get { return WindowFromLoader<EventNotAvailableDialog>(loaderEventNotAvailableDialog); } }
        public RatingWindow ratingWindow { get { return WindowFromLoader<RatingWindow>(loaderRatingWindow); } }
        public About aboutWindow { get { return WindowFromLoader<About>(loaderAboutWindow); } }
        public HeroUpgradeWindow heroUpgrade { get { return WindowFromLoader<HeroUpgradeWindow>(loaderHeroUpgrade); } }
        public InventoryLockedSlot inventorySlotBuy { get { return WindowFromLoader<InventoryLockedSlot>(loaderInventoryLockedSlot); } }
        public NotEnoughLifesPart notEnoughLifes { get { return WindowFromLoader<NotEnoughLifesPart>(loaderNotEnoughLifesPart); } }
        public NoMoreArea noMoreArea { get { return WindowFromLoader<NoMoreArea>(loaderNoMoreArea); } }
        public SellItem sellItem { get { return WindowFromLoader<SellItem>(loaderSellItem); } }
        public ChestOpenConfirmation chestOpenConfirmation { get { return WindowFromLoader<ChestOpenConfirmation>(loaderChestOpenConfirm); } }
        public RewardHero heroReward { get { return WindowFromLoader<RewardHero>(loaderHeroReward); } }
        public RewardCoinPack rewardCoinPack { get { return WindowFromLoader<RewardCoinPack>(loaderRewardCoinPack); } }
        public RewardCoins rewardCoins { get { return WindowFromLoader<RewardCoins>(loaderRewardCoins); } }
        public RewardDiamondPack rewardDiamondPack { get { return WindowFromLoader<RewardDiamondPack>(loaderRewardDiamondPack); } }
        public RewardDiamonds rewardDiamonds { get { return WindowFromLoader<RewardDiamonds>(loaderRewardDiamonds); } }
        public RewardTreasuryChest rewardTreasuryChest { get { return WindowFromLoader<RewardTreasuryChest>(loaderRewardChest); } }
        /// <summary>
        /// Four names share RewardBattle. Each keeps its own cache entry, so one getter never
        /// returns another's object.
        /// </summary>
        public RewardBattle rewardBattleSquadSlot { get { return WindowFromLoader<RewardBattle>(loaderRewardBattleSquadSlot); } }
        public RewardBattle rewardBattleMap { get { return WindowFromLoader<RewardBattle>(loaderRewardBattleMap); } }
        public RewardBattle rewardBattlePvp { get { return WindowFromLoader<RewardBattle>(loaderRewardBattlePvp); } }
        public RewardBattle rewardBattlePortal { get { return WindowFromLoader<RewardBattle>(loaderRewardBattlePortal); } }
        public BuyCoinPackDialog notEnoughCoinsWithBuy { get { return WindowFromLoader<BuyCoinPackDialog>(loaderNotEnoughCoinsWithBuy); } }
        public BuyDiamondPackDialog notEnoughDiamondsWithBuy { get { return WindowFromLoader<BuyDiamondPackDialog>(loaderNotEnoughDiamondsWithBuy); } }
        public TreasureChestWarningWindow treasureChestWarning { get { return WindowFromLoader<TreasureChestWarningWindow>(loaderTreasureChestWarning); } }
        public HeroesSetCollectedWindow heroesSetCollectedWindow { get { return WindowFromLoader<HeroesSetCollectedWindow>(loaderHeoresSetCollectedWindow); } }
        public EvolutionWindow evolutionWindow { get { return WindowFromLoader<EvolutionWindow>(loaderEvolutionWindow); } }
        public AbilityInfoWindow abilityInfoWindow { get { return WindowFromLoader<AbilityInfoWindow>(loaderAbilityInfoWindow); } }
        public ConfirmLoadGameStateDialog loadGameState { get { return WindowFromLoader<ConfirmLoadGameStateDialog>(loaderGameState); } }
        /// <summary>
        /// The gold and diamond dialogs share ReceiveCurrencyDialog and differ only by resource
        /// name.
        /// </summary>
        public ReceiveCurrencyDialog receiveCurrencyGoldDialog { get { return WindowFromLoader<ReceiveCurrencyDialog>(loaderReceiveCurrencyGoldDialog); } }
        public ReceiveCurrencyDialog receiveCurrencyDiamondDialog { get { return WindowFromLoader<ReceiveCurrencyDialog>(loaderReceiveCurrencyDiamondDialog); } }
        public SimpleWindow dailyBonus { get { return WindowFromLoader<SimpleWindow>(loaderDailyBonus); } }

        /// <summary>
        /// Preloads the entry that heroInfoWindowNewPrefab reads, with the same name and type, so
        /// that getter's first read is a cache hit.
        /// </summary>
        public void CacheHeroInfoWindow()
        {
            CacheWindow<HeroInfoWindow>(loaderHeroInfo);
        }

        /// <summary>
        /// The same preload, for inventoryItemInfoWindow.
        /// </summary>
        public void CacheInventoryItemInfoWindow()
        {
            CacheWindow<InventoryItemInfoWindow>(loaderInventoryItemInfo);
        }

        /// <summary>
        /// Returns the cached object when it is a T. Otherwise it loads "windowPrefabs/" + name,
        /// converts through the loader and caches the result. Example: heroInfoWindowNewPrefab
        /// passes "loaderHeroInfo", so the first read loads "windowPrefabs/loaderHeroInfo" and
        /// later reads return the stored HeroInfoWindow.
        /// </summary>
        public T WindowFromLoader<T>(string loaderPathInResources) where T : Object
        {
            Object cachedPrefab;
            // A name never seen before leaves cachedPrefab null and goes straight to the load.
            if (cache.TryGetValue(loaderPathInResources, out cachedPrefab))
            {
                // A null entry also fails the is-check, so a conversion that gave null is never
                // served from cache and triggers a fresh load each time.
                if (cachedPrefab is T)
                {
                    return cachedPrefab as T;
                }

                // An entry of another type, stored under the same name by a call with a different
                // T, is dropped and replaced by the load below.
                cache.Remove(loaderPathInResources);
            }

            // Resources.Load returns null when no asset of that type exists at the path.
            var loader = Resources.Load<WindowPrefabLoader>("windowPrefabs/" + loaderPathInResources);
            if (loader != null)
            {
                // The loader decides how its stored window is turned into T; this class only
                // caches what it returns.
                var windowTypePrefab = loader.GetWindowPrefabAsType<T>();
                // Stores the result even when it is null, replacing any entry under the name.
                if (cache.ContainsKey(loaderPathInResources))
                {
                    cache[loaderPathInResources] = windowTypePrefab;
                }
                else
                {
                    cache.Add(loaderPathInResources, windowTypePrefab);
                }
                return windowTypePrefab;
            }
            // Nothing is cached when the loader is missing, so the next call tries Resources.Load
            // again.
            return null;
        }

        /// <summary>
        /// Unlike WindowFromLoader, this loads even when a matching T is already cached, refreshes
        /// the entry and returns nothing. It lets a caller pay the load cost before the window is
        /// needed.
        /// </summary>
        public void CacheWindow<T>(string loaderPathInResources) where T : Object
        {
            Object cachedPrefab;
            // A cached entry that is already a T is kept here and overwritten by the load below.
            if (cache.TryGetValue(loaderPathInResources, out cachedPrefab))
            {
                // A wrong-typed entry is removed even if the load below then fails, leaving no
                // entry for the name.
                if (!(cachedPrefab is T))
                {
                    cache.Remove(loaderPathInResources);
                }
            }

            var loader = Resources.Load<WindowPrefabLoader>("windowPrefabs/" + loaderPathInResources);
            // When the loader is missing, an already cached T stays as it was.
            if (loader != null)
            {
                // The same conversion and store as in WindowFromLoader.
                var windowTypePrefab = loader.GetWindowPrefabAsType<T>();
                if (cache.ContainsKey(loaderPathInResources))
                {
                    cache[loaderPathInResources] = windowTypePrefab;
                }
                else
                {
                    cache.Add(loaderPathInResources, windowTypePrefab);
                }
            }
        }

        /// <summary>
        /// Drops every entry, so the next read of each getter loads from Resources again. Only the
        /// cache's references are released; loaded assets are not unloaded here.
        /// </summary>
        public void ClearCache()
        {
            cache.Clear();
        }
    }
}
