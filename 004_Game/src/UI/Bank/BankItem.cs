/*
 * Drives one shop lot on the bank screen. Build fills labels, prices and currency icons from a
 * BankItemSettings, Start polls the store for prices, and Update ticks down periodic deals and
 * removes the lot when its time runs out. A click goes through OnBuyClick either to a real-money
 * store purchase or to a diamond purchase behind a dialog, with StartConsume raised before it and
 * FinishConsume raised on failure or after the rewards. On success the granted heroes, items, coin
 * packs and diamond packs are queued and shown one window at a time in ItemsPriority order, and
 * each window's close callback pulls the next. A static stock table for unique-hero lots is shared
 * by every instance and announced through UniqueSkuUpdated, while subclasses supply only
 * BuildItemsIcon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Game;
using Game.Common;
using Game.Settings;
using Local;
using OnePF;
using InApps;
using Localization;
using UI.DialogWindows;
using UI.HeroInfo;
using UI.Bank;
using UI.BattleReward.LevelUp;
using UI.Inventory;

namespace UI.Bank
{
    /// <summary>
    /// Abstract base for bank lots; Build must run before the object's first frame, because Start,
    /// Update and CheckSkuDetails read the settings it stores.
    /// </summary>
    public abstract class BankItem : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs key under which OnBuyClick stores the serialized ids of converted heroes the
        /// player already owned just before a real-money purchase.
        /// </summary>
        public const string BANK_LOT_PLAYER_PREFS_KEY = "UI.Bank.BankItem.ExistHeroes";
        /// <summary>
        /// Localization key for the countdown text; Update passes the formatted remaining time as
        /// its argument.
        /// </summary>
        private const string OFFER_EXPIRATION_TIME_LOC_KEY = "offer";

        [SerializeField]
        private GameObject bestDeal;

        [SerializeField]
        private GameObject bestDealNew;

         [SerializeField]
        private Text dealExpirationLabel;

        [SerializeField]
        private Text descrLabel;

        [SerializeField]
        private Button buyButton;

        [SerializeField]
        private Text buyButtonPriceLabel;
        
               [SerializeField]
        private Text butButtonGemPriceLabel;

        [SerializeField]
        private GameObject descrLabelGameObject;

        [SerializeField]
        private GameObject coinsLabelGameObject;

        [SerializeField]
        private Text coinsBaseValueLabel;

        [SerializeField]
        private Text coinsAdditionalValueLabel;

        [SerializeField]
        protected BankSlotShower rewardSlotShowerPrefab;

        /// <summary>
        /// Animator trigger names for the hero, item and soul reward windows; each is set one frame
        /// after its window is instantiated.
        /// </summary>
        [SerializeField]
        private string heroRecvAnimationTrigger;

        [SerializeField]
        private string itemRecvAnimationTrigger;

        [SerializeField]
        private string heroSoulRecvAnimationTrigger;

        [SerializeField]
        private Text packName;

        [SerializeField]
        private Text packDeal;
    
       [SerializeField]
       private Text packDealNew;

        [SerializeField]
        private Text packCost;

        [SerializeField]
        private Image coinIm;

        [SerializeField]
        private Image buttonImage;   
        
        [SerializeField]
        private Image gemIm;

        [SerializeField]
        private Text bigPackName;
        
        [SerializeField]
        private Text bigPackFalsePriceLabel;

        [SerializeField]
        private Image red_stroke;
        /// <summary>
        /// Price in in-game currency, set in Build only for big diamond lots or coin-pack lots;
        /// every other lot keeps 0 and shows the connecting text.
        /// </summary>
        private int Price;
        /// <summary>
        /// Amount passed to BuyCoins; set only when the first coin pack's current amount is at
        /// least its default, otherwise it stays 0.
        /// </summary>
        private int giveAmount;
        /// <summary>
        /// True only for Money lots; tells CheckSkuDetails to write the store price onto the buy
        /// button.
        /// </summary>
        private bool showRealCurrency;

        [SerializeField]
        private float delayBetweenWindows = 0.2f;
        /// <summary>
        /// Remaining stock of unique-hero lots, shared by every BankItem; it stays null until the
        /// first call to the setter creates it.
        /// </summary>
        [NonSerialized]
        private static Dictionary<int, long> UniqueSkuInStockById;

        private BankItemSettings info;
        private SkuDetails skuDetails;
        /// <summary>
        /// Store details for a second, fixed product id whose price fills the struck-through label
        /// on big packs.
        /// </summary>
        private SkuDetails skuDetailsfalsePrice;
        /// <summary>
        /// Copied from the settings in Build; the expiration time drives the countdown of periodic
        /// lots other than the event product.
        /// </summary>
        private DateTime dealExpirationTime = new DateTime();
        private DateTime dealStartTime = new DateTime();
        /// <summary>
        /// Taken from the first slot pack; when it is not positive, CheckSkuDetails hides the red
        /// strike-through on real-money lots.
        /// </summary>
        private double FalsePrice;
        private HeroInfoWindow heroInfoWindow;
        private LevelUpWindow heroLevelUpWindow;
        /// <summary>
        /// Reward queues filled by OnSucceeded and drained from the front by the Show*Receiving
        /// methods.
        /// </summary>
        private List<HeroProgress> heroesToShow = new List<HeroProgress>();
        private List<ItemProgress> itemsToShow = new List<ItemProgress>();
        private List<CoinPack> coinpacksToShow = new List<CoinPack>();
        private List<DiamondPack> diamondpacksToShow = new List<DiamondPack>();

        protected UnityEngine.UI.GraphicRaycaster mainScreenRaycaster;

        public int tempHeroID;

        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event Action<BankItemSettings> ItemConsumed = new Action<BankItemSettings>(a => { });
        public event Action StartConsume = new Action(() => { });
        public event Action FinishConsume = new Action(() => { });
        public event Action ItemDestroyed = new Action(() => { });
        public static event Action UniqueSkuUpdated = new Action(() => { });

        /// <summary>
        /// Returns the cached stock for the id when there is an entry. Otherwise it falls back to
        /// the Limit of the first unique-hero lot whose converted heroes include the id, and
        /// returns -1 when no lot does.
        /// </summary>
        public static long UniqueSkuInStockByIdGet(int id)
        {
            if (UniqueSkuInStockById != null && UniqueSkuInStockById.ContainsKey(id))
            {
                return UniqueSkuInStockById[id];
            }
            else
            {
                var item = MultitonBehaviour<object, BankItemSettings>.AllInstances.FirstOrDefault(p => p.IsUniqueHeroItem && p.HeroesConverted.Contains(id));
                if (item != null)
                    return item.Limit;
                else
                    return -1;
            }
        }

        /// <summary>
        /// Unlike the getter, this has no fallback: an id never passed to UniqueSkuInStockByIdSet
        /// counts as out of stock, and so does a stored count of 0.
        /// </summary>
        public static bool UniqueSkuStillInStock(int id)
        {
            if (UniqueSkuInStockById != null && UniqueSkuInStockById.ContainsKey(id))
                return UniqueSkuInStockById[id] > 0;
            else
                return false;
        }

        /// <summary>
        /// Creates the table on first use and overwrites any existing count; UniqueSkuUpdated fires
        /// on every call, even when the count is unchanged.
        /// </summary>
        public static void UniqueSkuInStockByIdSet(int id, long count)
        {
            if (UniqueSkuInStockById == null)
                UniqueSkuInStockById = new Dictionary<int, long>();
            if (UniqueSkuInStockById.ContainsKey(id))
                UniqueSkuInStockById[id] = count;
            else
                UniqueSkuInStockById.Add(id, count);

            UniqueSkuUpdated();
        }

        /// <summary>
        /// True when the getter yields more than 0, so a missing entry falls back to a lot's Limit,
        /// and the -1 no-lot result gives false.
        /// </summary>
        public bool IsUniqueSkuNow(int id)
        {
            return UniqueSkuInStockByIdGet(id) > 0;
        }

        /// <summary>
        /// A lot qualifies only if it is actual, is a unique-hero lot, is not consumed, is not
        /// expired, converts this hero, and has a positive stock entry keyed by the lot's own Id; a
        /// lot with no table entry never qualifies.
        /// </summary>
        public static bool IsThereLotForUniqueHero(int uniqueHeroId)
        {
            return MultitonBehaviour<object, BankItemSettings>.AllInstances.Any(itemInfo =>
                        itemInfo.IsActual &&
                        itemInfo.IsUniqueHeroItem &&
                        !PlayerProgress.IsBankProductConsumed(itemInfo) &&
                        !itemInfo.DealPeriodicAndTimeIsUp &&
                        itemInfo.HeroesConverted.Any(h => h == uniqueHeroId) &&
                        UniqueSkuStillInStock(itemInfo.Id));
        }

        public BankItemSettings Params { get { return this.info; } }

        /// <summary>
        /// Stores the settings and fills every label once. Each call adds another click listener,
        /// so calling Build twice would run OnBuyClick twice per click.
        /// </summary>
        public void Build(BankItemSettings newInfo, GraphicRaycaster newMainScreenRayCaster)
        {
            this.info = newInfo;

            // Big diamond lots take their price from BigPackCost; the coin-pack branch below
            // overwrites Price if it also applies.
            if (info.CurrencyType == BankCurrencyType.Diamond && info.Appearance == ItemAppearance.Big)
            {
                Price = info.BigPackCost;
            }

            // The special event product uses the older badge and deal labels; every other product
            // uses the *New variants.
            if (info.ProductId == "com.elsarex.event_1")
            {
                bestDeal.SetActive(info.IsBestDeal);
            }
            else
            {
                bestDealNew.SetActive(info.IsBestDeal);
            }
            

            // The countdown label exists only for periodic lots, and Update fills it each frame.
            dealExpirationLabel.gameObject.SetActive(info.IsPeriodic);
            this.dealExpirationTime = info.DealExpirationUTCTime;
            this.dealStartTime = info.DealStartUTCTime;

            
            Localizer.LocalizeAndShow(bigPackName, info.BigPackName);

            // Coin-pack lots replace the description with the first pack's amounts and take their
            // price from that pack.
            if (newInfo.IsCoinsReplacingDescr && info.CoinPacks.Count > 0)
            {
                CoinPack coinPack = info.CoinPacks[0];
                packName.text = coinPack.PackName;
                Localizer.LocalizeAndShow(packName, coinPack.PackName);
                coinsBaseValueLabel.text = coinPack.DefaultAmount.ToString();
				Price = coinPack.PackCost;
                
                // Example: default 100 and current 120 show "(+20)" and set giveAmount to 120.
                // Equal amounts still show "(+0)" and set giveAmount, while a smaller current
                // amount hides the bonus label and leaves giveAmount at 0.
                if (coinPack.DefaultAmount <= coinPack.CurrentAmount)
                {
                    coinsAdditionalValueLabel.text = string.Format("(+{0})", (coinPack.CurrentAmount - coinPack.DefaultAmount).ToString());
                    giveAmount = coinPack.CurrentAmount;
                }
                else
                {
                    coinsAdditionalValueLabel.gameObject.SetActive(false);
                }
            }
            else if (newInfo.IsDiamondsReplacingDescr && info.DiamondPacks.Count > 0)
            {

                DiamondPack diamondPack = info.DiamondPacks[0];
                packName.text = diamondPack.PackName;
                int devider = (diamondPack.DefaultAmount / diamondPack.CurrentAmount) * 100; 
                Localizer.LocalizeAndShow(packName, diamondPack.PackName);
                if (info.ProductId == "com.elsarex.event_1")
                {
                    Localizer.LocalizeAndShow(packDeal, "free_stuff", devider.ToString());
                }
                else
                {
                    Localizer.LocalizeAndShow(packDealNew, "free_stuff", devider.ToString());
                }

                coinsBaseValueLabel.text = diamondPack.DefaultAmount.ToString();

                // The comparison is strict here, so equal amounts hide the bonus label, unlike the
                // coin branch above.
                if (diamondPack.DefaultAmount < diamondPack.CurrentAmount)
                {
                    coinsAdditionalValueLabel.text = string.Format("(+{0})", (diamondPack.CurrentAmount - diamondPack.DefaultAmount).ToString());
                }
                else
                {
                    coinsAdditionalValueLabel.gameObject.SetActive(false);
                }
            }
            else
            {
                Localizer.LocalizeAndShow(descrLabel, info.DescrLocKey);
            }

            // Lots with slot packs take their false price from the first slot pack and show the
            // saving text with a fixed argument.
            if (info.SlotPacks != null && info.SlotPacks.Count > 0)
            {

                SlotPack slotPack = info.SlotPacks[0];
                
                Localizer.LocalizeAndShow(bigPackName, info.BigPackName);
                FalsePrice = slotPack.FalsePackCost;
                if (info.ProductId == "com.elsarex.event_1")
                {
                    Localizer.LocalizeAndShow(packDeal, "saving", 90);
                }
                else
                {
                    Localizer.LocalizeAndShow(packDealNew, "saving", 90);
                }
            }

            // Exactly one of the description block and the amounts block is visible.
            bool replaceDescr = newInfo.IsCoinsReplacingDescr || newInfo.IsDiamondsReplacingDescr;
            descrLabelGameObject.SetActive(!replaceDescr);
            coinsLabelGameObject.SetActive(replaceDescr);

            buyButton.onClick.AddListener(OnBuyClick);

            // A zero Price means neither branch above set one, so the button shows the localized
            // connecting text instead of a number.
            if (Price > 0)
            {
                buyButtonPriceLabel.text = Price.ToString();
                butButtonGemPriceLabel.text = Price.ToString();
            }
            else
            {
                Localizer.LocalizeAndShow(buyButtonPriceLabel, "connecting");
            }
            buyButton.interactable = true;

            BuildItemsIcon(info);

            // Picks which icons and which of the two price labels are shown for each currency.
            // Coin lots hide all three images, and Money lots later get the store price from
            // CheckSkuDetails.
            switch (info.CurrencyType)
            {
                case BankCurrencyType.Coin:
                    coinIm.enabled = false;
                    gemIm.enabled = false;
                    buttonImage.enabled = false;
                    break;
                case BankCurrencyType.Money:
                    coinIm.enabled = false;
                    gemIm.enabled = true;
                    buttonImage.enabled = false;
                    showRealCurrency = true;
                    buyButtonPriceLabel.enabled = true;
                    butButtonGemPriceLabel.enabled = false;
                    break;
                case BankCurrencyType.Diamond:
                    coinIm.enabled = true;
                    gemIm.enabled = false;
                    buttonImage.enabled = true;
                    butButtonGemPriceLabel.text=Price.ToString();
                    butButtonGemPriceLabel.enabled = true;
                    buyButtonPriceLabel.enabled = false;
                    showRealCurrency = false;
                    break;
            }

            // For non-Money lots, a positive BigPackCost overrides both label texts after the
            // switch and forces the gem price label on.
            if (info.BigPackCost > 0 && info.CurrencyType != BankCurrencyType.Money)
            {
                buyButtonPriceLabel.text = info.BigPackCost.ToString();
                butButtonGemPriceLabel.text = info.BigPackCost.ToString();
                butButtonGemPriceLabel.enabled = true;
            }
        }

        /// <summary>
        /// Starts polling the store; this relies on Build having stored the settings before the
        /// first frame.
        /// </summary>
        protected void Start()
        {
            StartCoroutine(CheckSkuDetails());
        }
        /// <summary>
        /// Runs every frame: refreshes the countdown text, removes the lot once the deal has run
        /// out, and keeps the struck-through price hidden where it does not apply.
        /// </summary>
        protected void Update()
        {
            if (info.IsPeriodic && info.ProductId == "com.elsarex.event_1")
            {
                // The event product's deadline is five days after the player's FirstDateTime, not
                // the expiration time from the settings.
                DateTime time = Local.PlayerProgress.Instance.FirstDateTime;
                TimeSpan sour = new TimeSpan(5, 0, 0, 0);
                DateTime originalTime = time.Add(sour);
                TimeSpan remainingTime = originalTime - DateTime.UtcNow;
                if (remainingTime.TotalSeconds <= 0)
                {
                    Destroy(gameObject);
                }
                else
                {
                    // D2 pads each part to at least two digits: 1 day, 3 h, 4 min and 5 s give
                    // "01:03:04:05", and 100 or more days print three digits.
                    string remainingTimeString = string.Format(
                        "{0:D2}:{1:D2}:{2:D2}:{3:D2}",
                        remainingTime.Days,
                        remainingTime.Hours,
                        remainingTime.Minutes,
                        remainingTime.Seconds);
                    Localizer.LocalizeAndShow(dealExpirationLabel, OFFER_EXPIRATION_TIME_LOC_KEY, remainingTimeString);
                }
            }
            else if (info.IsPeriodic)
            {
                TimeSpan remainingTime = dealExpirationTime - DateTime.UtcNow;
                if (remainingTime.Seconds < 0)
                {
                    Destroy(gameObject);
                }
                else
                {
                    string remainingTimeString = string.Format(
                        "{0:D2}:{1:D2}:{2:D2}:{3:D2}",
                        remainingTime.Days,
                        remainingTime.Hours,
                        remainingTime.Minutes,
                        remainingTime.Seconds);
                    Localizer.LocalizeAndShow(dealExpirationLabel, OFFER_EXPIRATION_TIME_LOC_KEY, remainingTimeString);
                }
            }
            else if (info.ProductId == "com.elsarex.event_1")
            {
                dealExpirationLabel.enabled = false;
            }

            // Only the event product keeps the false price and its red stroke visible; both are
            // hidden for every other lot, checked each frame.
            if (info.ProductId != "com.elsarex.event_1")
            {
                if (red_stroke != null && bigPackFalsePriceLabel != null)
                {
                    red_stroke.enabled = false;
                    bigPackFalsePriceLabel.enabled = false;
                }
            }

            // Until the store returns details for the lot's own product, the false price stays
            // hidden.
            if (skuDetails == null)
            {
                if (red_stroke != null && bigPackFalsePriceLabel != null)
                {
                    red_stroke.enabled = false;
                    bigPackFalsePriceLabel.enabled = false;
                }

            }

        }

        /// <summary>
        /// Subclasses draw the lot's reward icons; Build calls this after the labels are filled and
        /// before the currency setup.
        /// </summary>
        protected abstract void BuildItemsIcon(BankItemSettings info);

        /// <summary>
        /// Polls the store once per frame and stops as soon as details arrive for either the lot or
        /// the fixed false-price product. It then fills the price texts and re-enables the buy
        /// button.
        /// </summary>
        private IEnumerator CheckSkuDetails()
        {
            while (skuDetails == null && skuDetailsfalsePrice == null)
            {
                skuDetails = InApps.Store.GetSkuDetails(info.ProductId);
                skuDetailsfalsePrice = InApps.Store.GetSkuDetails ("com.elsarex.event_3");
                yield return null;
            }

            if (showRealCurrency)
            {
                // Real-money lots show the store's price value and currency code separated by a
                // space, such as "4.99 USD".
                buyButtonPriceLabel.text = string.Format("{0} {1}", skuDetails.PriceValue, skuDetails.CurrencyCode);
                if (bigPackFalsePriceLabel != null && skuDetailsfalsePrice != null)
                {
                    bigPackFalsePriceLabel.text = string.Format("{0}", skuDetailsfalsePrice.PriceValue);
                }
                if (FalsePrice <= 0)
                {
                    if (red_stroke != null && red_stroke != null)
                    red_stroke.enabled = false;
                }
              
            }

            // Without details for the false-price product, the strike-through and its label are
            // turned off.
            if (skuDetailsfalsePrice == null)
            {
                if (red_stroke != null)
                {
                    red_stroke.enabled = false;
                }
                bigPackFalsePriceLabel.enabled = false;
            }
            buyButton.interactable = true;
        }

        /// <summary>
        /// Ignores the click while the store product list isn't ready, showing a no-connection
        /// window, or while the state manager is switching. Otherwise real-money lots go to the
        /// store and all other lots pay in diamonds.
        /// </summary>
        private void OnBuyClick()
        {
            Debug.Log("OnBuyClick...");
         
            if (!InApps.Store.IsProductListInitialized)
            {
                ConnectionLostInfoWindow ConnectionLostInfoWindow = Instantiate(WindowPrefabs.Instance.noConnectionWindowPrefab);
                ConnectionLostInfoWindow.ShowNoConnection();
            }
            else if (StateManager.IsSwitching)
            {
                Debug.Log("OnBuyClick canceled because state switching now!");
            }
            else if (info.CurrencyType == BankCurrencyType.Money)
            {
                if (StateManager.IsSwitching)
                {
                    Debug.Log("OnBuyClick canceled because state switching now!");
                }
                else
                {
                    // IsRealPurchase is set only for actual lots, and it is reset as soon as Buy
                    // returns, so it holds only during the synchronous part of that call.
                    if (info.IsActual)
                        PlayerProgress.IsRealPurchase = true;
                    // StartConsume is raised before the purchase; OnFailed, or the end of the
                    // reward chain, raises FinishConsume.
                    StartConsume();

                    // Keeps only the converted hero ids the player already has in squad or
                    // collection; for example, converted ids {3, 7} with hero 7 owned store [7].
                    // They are saved to PlayerPrefs before Buy runs.
                    var convertedIds = info.HeroesConverted
                        .Where(diamondItemHeroId => PlayerProgress.Instance.HeroesInSquadAndCollection.Any(playerHero => playerHero.Settings.Id == diamondItemHeroId))
                        .ToArray();
                    PlayerPrefs.SetString(BANK_LOT_PLAYER_PREFS_KEY, Manager.Serialize(convertedIds));
                    PlayerPrefs.Save();

                    PlayerProgress.Instance.Buy(info.ProductId, OnSucceeded, OnFailed);
                    PlayerProgress.IsRealPurchase = false;
                }
            }
            else
            {
                // Coin and diamond lots compare the diamond balance with Price. With too few
                // diamonds, the buy-diamonds dialog opens, and BuyCoins runs only if it reports
                // ok.
                if (PlayerProgress.Instance.Diamond < Price)
                {
                    BuyDiamondPackDialog.ShowForExpansiveAction(Price,
                        (bool isOk) =>
                        {
                            if (isOk)
                            {
                                PlayerProgress.Instance.BuyCoins(info.ProductId, Price, giveAmount, OnSucceeded, OnFailed);
                            }
                        },
                        BuyDiamondPackDialog.ShowType.Other);
                }
                else
                {
                    // Enough diamonds still needs confirmation: big lots use the pack popup and
                    // all others the gold popup built from the first coin pack, so those lots need
                    // at least one coin pack.
                    if (info.Appearance == ItemAppearance.Big)
                    {
                        UniversalConfirmDialog confirmWindow =
                            Instantiate(WindowPrefabs.Instance.universalConfirmWindowPrefab);
                        confirmWindow.ShowBuyPackConfirmationPopup(info);
                        confirmWindow.Confirm +=
                            () => PlayerProgress.Instance.BuyCoins( info.ProductId, Price, giveAmount, OnSucceeded, OnFailed);

                    }
                    else
                    {
                        UniversalConfirmDialog confirmWindow =
                            Instantiate(WindowPrefabs.Instance.universalConfirmWindowPrefab);
                        confirmWindow.ShowBuyGoldConfirmationPopup(info.CoinPacks[0]);
                        confirmWindow.Confirm +=
                            () => PlayerProgress.Instance.BuyCoins( info.ProductId, Price, giveAmount, OnSucceeded, OnFailed);
                    }

                }

            }
        }

        /// <summary>
        /// Only ends the consume phase; no reward window opens and the lot stays in place.
        /// </summary>
        private void OnFailed(string productId)
        {
            Debug.Log("Buy failed.");
            FinishConsume();
        }

        /// <summary>
        /// Saves progress, fills the reward queues from the settings and starts the
        /// one-window-at-a-time chain. Heroes and items are appended to their lists, while the pack
        /// lists are replaced by fresh copies.
        /// </summary>
        private void OnSucceeded(string ProductId)
        {
            Debug.Log("Buy successed.");
            PlayerProgress.Instance.Save();
            foreach (int heroId in info.HeroesConverted)
            {
                heroesToShow.Add(PlayerProgress.Instance.GetPlayersHeroById(heroId));
            }

            foreach (int itemId in info.Items)
            {
                itemsToShow.Add(new ItemProgress(MultitonBehaviour<object, ItemSettings>.GetInstance(itemId)));
            }

            coinpacksToShow = info.CoinPacks.ToList();
            diamondpacksToShow = info.DiamondPacks.ToList();

            ShowNextBankRewardReceiving();
        }

        /// <summary>
        /// Walks ItemsPriority in order, opens a window for the first category that still has
        /// entries, and returns. Each window's close callback calls back here, so with priority
        /// [CoinPacks, Heroes], one pack and one hero, the pack shows first, then the hero, then
        /// the chain ends.
        /// </summary>
        private void ShowNextBankRewardReceiving()
        {
            foreach (BankItemType itemType in info.ItemsPriority)
            {
                switch (itemType)
                {
                    case BankItemType.Heroes:
                        if (heroesToShow.Any())
                        {
                            // A hero that the player's progress reports as converting to a soul is
                            // shown as a soul item instead.
                            if (!PlayerProgress.Instance.IsNextHeroConvertToSoul(heroesToShow[0].Settings))
                                ShowHeroReceiving();
                            else
                                ShowSoulReceiving();
                            return;
                        }
                        break;
                    case BankItemType.Items:
                        if (itemsToShow.Any())
                        {
                            // Unity's overloaded equality makes a destroyed component compare
                            // equal to null, so the chain stops here if this lot was destroyed
                            // while a window was open.
                            if (this == null)
                                return;
                            ShowItemReceiving();
                            return;
                        }
                        break;
                    case BankItemType.CoinPacks:
                        if (coinpacksToShow.Any())
                        {
                            ShowCoinPackReceiving();
                            return;
                        }
                        break;
                    case BankItemType.DiamondPacks:
                        if (diamondpacksToShow.Any())
                        {
                            ShowDiamondPackReceiving();
                            return;
                        }
                        break;
                }
            }

            // With nothing left, a non-consumable lot removes itself; Unity's Destroy takes effect
            // later in the frame, so ItemConsumed and FinishConsume still run.
            if (!info.IsConsumable)
            {
                Destroy(gameObject);
                ItemConsumed(info);
            }
            FinishConsume();
        }

        /// <summary>
        /// Leaves the hero at the head of the queue: OnHeroInfoShow reads it there, and
        /// OnHeroInfoClose removes it.
        /// </summary>
        private void ShowHeroReceiving()
        {
            if (heroesToShow.Count == 0)
            {
                ShowNextBankRewardReceiving();
                return;
            }

            heroInfoWindow = Instantiate(WindowPrefabs.Instance.heroInfoWindowNewPrefab);

            Sounds.PlaySound("recieve_items_stretched");

            HeroProgress hero = heroesToShow[0];
            heroInfoWindow.Build(hero, false, hero.LastLevelUpInfo, false);
            heroInfoWindow.SetUpReceivingState(Localizer.Instance.Localize("ok"));
            heroInfoWindow.Shown += OnHeroInfoShow;
            heroInfoWindow.Closed += OnHeroInfoClose;

            Animator heroInfoWindowAnimator = heroInfoWindow.GetComponent<Animator>();

            StartCoroutine(PassFrame(delegate { heroInfoWindowAnimator.SetTrigger(heroRecvAnimationTrigger); }));

        }

        /// <summary>
        /// Plays the experience animation when the hero's last level-up started below the current
        /// level; when it finishes, a level-up window opens.
        /// </summary>
        private void OnHeroInfoShow()
        {
            if (heroesToShow.Count == 0)
            {
                ShowNextBankRewardReceiving();
                return;
            }

            HeroProgress hero = heroesToShow[0];
            if (hero != null && hero.LastLevelUpInfo != null && hero.LastLevelUpInfo.PreviousLevel < hero.CurrentLevel)
            {
                heroInfoWindow.HeroPortrait.PlayExpAnimation(true);
                heroInfoWindow.HeroPortrait.AnimationFinished += OnExpAnimationFinished;
            }
        }

        /// <summary>
        /// Closes any level-up window still open, drops the hero just shown and continues the
        /// chain.
        /// </summary>
        private void OnHeroInfoClose()
        {
            if (heroLevelUpWindow != null)
                heroLevelUpWindow.Close();
            if (heroesToShow.Count != 0)
                heroesToShow.RemoveAt(0);
            ShowNextBankRewardReceiving();
        }

        /// <summary>
        /// Unsubscribes first so a later animation on the same portrait does not open another
        /// level-up window; once this window closes, the portrait is rebuilt from the hero's
        /// progress.
        /// </summary>
        private void OnExpAnimationFinished(HeroProgress hero)
        {
            heroInfoWindow.HeroPortrait.AnimationFinished -= OnExpAnimationFinished;
            heroLevelUpWindow = Instantiate(WindowPrefabs.Instance.levelUpWindowPrefab);

            if (heroLevelUpWindow == null)
            {
                Debug.LogWarning("OpenLevelUpWindow failed : Instantiate(levelUpWindowPrefab) returned null");
                return;
            }

            heroLevelUpWindow.Build(hero, hero.LastLevelUpInfo);

            heroLevelUpWindow.Closed += delegate
            {
                heroInfoWindow.HeroPortrait.BuildActualHeroProgress(hero);
            };
        }

        /// <summary>
        /// Removes the item from the queue before the window closes; closing the window continues
        /// the chain.
        /// </summary>
        private void ShowItemReceiving()
        {
            if (itemsToShow.Count == 0)
            {
                ShowNextBankRewardReceiving();
                return;
            }

            InventoryItemInfoWindow itemWindow = Instantiate(WindowPrefabs.Instance.inventoryItemInfoWindow);
            Sounds.PlaySound("recieve_items_stretched");

            itemWindow.Build(itemsToShow[0].Settings, itemsToShow[0]);
            itemsToShow.RemoveAt(0);
            itemWindow.Closed += ShowNextBankRewardReceiving;

            Animator itemInfoWindowAnimator = itemWindow.GetComponent<Animator>();

            StartCoroutine(PassFrame(delegate { itemInfoWindowAnimator.SetTrigger(itemRecvAnimationTrigger); }));
        }

        /// <summary>
        /// Removes the hero at once and shows the first Soul item whose rarity matches the hero's;
        /// if none matches, it returns before building the window or hooking Closed.
        /// </summary>
        private void ShowSoulReceiving()
        {
            if (heroesToShow.Count == 0)
            {
                ShowNextBankRewardReceiving();
                return;
            }

            HeroProgress hero = heroesToShow[0];
            heroesToShow.RemoveAt(0);

            InventoryItemInfoWindow itemWindow = Instantiate(WindowPrefabs.Instance.inventoryItemInfoWindow);
            Sounds.PlaySound("recieve_items_stretched");

            ItemSettings item = MultitonBehaviour<object, ItemSettings>.AllInstances
                .FirstOrDefault(itemSettings => itemSettings.Type == ItemSettings.ItemType.Soul &&
                    itemSettings.Rarity == hero.Settings.Rarity);
            if (item == null)
                return;

            itemWindow.Build(item, new ItemProgress(item), hero);
            itemWindow.Closed += ShowNextBankRewardReceiving;

            Animator itemInfoWindowAnimator = itemWindow.GetComponent<Animator>();

            StartCoroutine(PassFrame(delegate { itemInfoWindowAnimator.SetTrigger(heroSoulRecvAnimationTrigger); }));
        }

        /// <summary>
        /// Shows the first coin pack and drops it from the queue at once; the window is given
        /// ShowNextBankRewardReceiving to call when it is done.
        /// </summary>
        private void ShowCoinPackReceiving()
        {
            int prevGold = PlayerProgress.Instance.Gold;
            if (coinpacksToShow.Count == 0)
            {
                ShowNextBankRewardReceiving();
                return;
            }

            UniversalRewardWindow universalRewardWindow = Instantiate(WindowPrefabs.Instance.universalRewardWindow);

            universalRewardWindow.ShowCoinPackReceive(
                GameObjectsImagesUtils.LoadCoinPackIcon(coinpacksToShow[0].ImageFileName),
                coinpacksToShow[0].Rarity,
                ShowNextBankRewardReceiving);

            coinpacksToShow.RemoveAt(0);
        }

        /// <summary>
        /// Same pattern as the coin packs, using the diamond pack icon and queue.
        /// </summary>
        private void ShowDiamondPackReceiving()
        {
            int prevDiamond = PlayerProgress.Instance.Diamond;
            if (diamondpacksToShow.Count == 0)
            {
                ShowNextBankRewardReceiving();
                return;
            }

            UniversalRewardWindow universalRewardWindow = Instantiate(WindowPrefabs.Instance.universalRewardWindow);

            universalRewardWindow.ShowDiamondPackReceive(
                GameObjectsImagesUtils.LoadDiamondPackIcon(diamondpacksToShow[0].ImageFileName),
                diamondpacksToShow[0].Rarity,
                ShowNextBankRewardReceiving);

            diamondpacksToShow.RemoveAt(0);
        }

        /// <summary>
        /// Waits one frame before running the action, so the animation triggers are set after the
        /// newly instantiated window has had its first frame.
        /// </summary>
        IEnumerator PassFrame(Action act)
        {
            yield return null;
            act();
        }

        /// <summary>
        /// Raises ItemDestroyed whenever the lot goes away, whether through expiry in Update or at
        /// the end of its reward chain.
        /// </summary>
        protected void OnDestroy()
        {
            ItemDestroyed();
        }
    }
}
