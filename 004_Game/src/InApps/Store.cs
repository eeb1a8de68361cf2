/*
 * Runs in-app purchases through OpenIAB against Google Play, and simulates them in the editor and
 * for soft-currency buys. Init loads cached SKU details, wires the billing events and, once
 * billing is supported, collects product ids from game settings, maps them and queries the store
 * inventory, whose results refresh the SKU cache and feed owned purchases into a local ledger. The
 * ledger is a JSON PurchasesBatch kept in PlayerPrefs: each store purchase is converted with a USD
 * price, merged by purchase id and sent to the server, and entries that come back validated are
 * granted to the registered activities and marked consumed on the client. Buy and SoftBuy each run
 * a coroutine, and only one purchase may be in flight, held in currentPurchaseData, which the
 * billing callbacks and the ledger validation advance. A retry coroutine resends unvalidated
 * ledger entries until none remain.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Game.Settings;
using HAPClient;
using HAPClient.Progress;
using Localization;
using Newtonsoft.Json;
using Protocol.Progress;
using UI;
using UI.DialogWindows;
using UnityEngine;

namespace InApps {
public static class Store {
    /// <summary>
    /// Prefix used by GetSkuById and GetIdBySku to turn a numeric pack id into a SKU string and
    /// back.
    /// </summary>
    private const string SKU_PREFIX = "SKU_ID_";
    /// <summary>
    /// Settings use this value to mean "no product"; IsSkuValid rejects it just like an empty id.
    /// </summary>
    private const string SKU_NONE = "none";

    private const string SKU_DETAILS_CACHE_FILE_NAME = "SkuDetails.data";
    /// <summary>
    /// PlayerPrefs key under which ReadCurrentPurchases and WriteCurrentPurchases keep the JSON
    /// purchase ledger.
    /// </summary>
    private const string PREFS_PURCHASES = "usrprchss";

    private static string SkuDetailsCacheFilePath {
        get { return Path.Combine(Application.persistentDataPath, SKU_DETAILS_CACHE_FILE_NAME); }
    }

    /// <summary>
    /// Every purchase sent to the server is tagged with this store type by
    /// ConvertPurchaseForServer.
    /// </summary>
    private static Protocol.ClientStoreType ClientStore {
        get { return Protocol.ClientStoreType.GooglePlay; }
    }

    /// <summary>
    /// Set to true only at the end of ComputeAllPurchases, after the inventory query and every
    /// purchase conversion have finished, so it stays false in the editor, where no query runs.
    /// </summary>
    public static bool IsProductListInitialized { get; private set; }
    /// <summary>
    /// True as soon as any SKU details are known, including those loaded from the disk cache before
    /// the store answers.
    /// </summary>
    public static bool IsProductListExists { get { return skuDetails.Count > 0; } }

    /// <summary>
    /// Returns 0 when there is no player progress yet or reading it throws, so UI callers never see
    /// an exception.
    /// </summary>
    public static int CurrentPlayerGold {
        get {
            var playerGold = 0;
            try {
                playerGold = Local.PlayerProgress.Instance != null ? Local.PlayerProgress.Instance.Gold : 0;
            } catch {
                ;
            }
            return playerGold;
        }
    }

    public static int CurrentPlayerDiamond {
        get {
            var playerDiamond = 0;
            try {
                playerDiamond = Local.PlayerProgress.Instance != null ? Local.PlayerProgress.Instance.Diamond : 0;
            } catch {
                ;
            }
            return playerDiamond;
        }
    }

    /// <summary>
    /// Returns null for a null or empty id and for any SKU the store or the disk cache has not
    /// described.
    /// </summary>
    public static OnePF.SkuDetails GetSkuDetails(string productId) {
        if(!string.IsNullOrEmpty(productId) && skuDetails.ContainsKey(productId)) {
            return skuDetails[productId];
        } else {
            return null;
        }
    }

    /// <summary>
    /// Loading the disk cache first lets prices show before the store replies; a new player id
    /// later triggers another ledger validation.
    /// </summary>
    public static void Init() {
        LoadSkuDetailsFromCache();
        HandlerNewPlayerId.Subscribe(OnReceiveNewPlayerId);

        // The event manager and its handlers are created once, but OpenIAB.init runs on every call
        // with the same options.
        if(!Application.isEditor) {
            if(eventManager == null) {
                eventManager = new GameObject("OpenIABEventManager");
                eventManager.AddComponent<OpenIABEventManager>();
                OnePF.OpenIAB.enableDebugLogging(true);

                OpenIABEventManager.billingSupportedEvent += IABOnBillingSupported;
                OpenIABEventManager.billingNotSupportedEvent += IABOnBillingNotSupported;
                OpenIABEventManager.queryInventorySucceededEvent += IABOnQueryInventorySucceeded;
                OpenIABEventManager.queryInventoryFailedEvent += IABOnQueryInventoryFailed;
                OpenIABEventManager.purchaseSucceededEvent += IABOnPurchaseSucceeded;
                OpenIABEventManager.purchaseFailedEvent += IABOnPurchaseFailed;
                OpenIABEventManager.transactionRestoredEvent += IABOnRestoreTransaction;
                OpenIABEventManager.restoreSucceededEvent += IABOnPurchasesRestoreSucceeded;
                OpenIABEventManager.restoreFailedEvent += IABOnPurchasesRestoreFailed;
                OpenIABEventManager.consumePurchaseSucceededEvent += IABOnConsumeSucceeded;
                OpenIABEventManager.consumePurchaseFailedEvent += IABOnConsumeFailed;

                options = new OnePF.Options();
                options.checkInventoryTimeoutMs = 20000;
                options.discoveryTimeoutMs = 10000;
                // Inventory checking and signature verification are left to this class and the
                // server, and only the Google store is offered or preferred.
                options.checkInventory = false;
                options.verifyMode = OnePF.OptionsVerifyMode.VERIFY_SKIP;
                options.availableStoreNames = new[] {OnePF.OpenIAB_Android.STORE_GOOGLE};
                options.prefferedStoreNames = new[] {OnePF.OpenIAB_Android.STORE_GOOGLE};
                options.storeKeys = new Dictionary<string, string> {
                    {
                        OnePF.OpenIAB_Android.STORE_GOOGLE, 
                        "YOUR_GOOGLE_PLAY_PUBLIC_KEY"
                    }
                };
                options.storeSearchStrategy = OnePF.SearchStrategy.INSTALLER_THEN_BEST_FIT;
            }
            OnePF.OpenIAB.init(options);
        } else {
            // The editor has no billing backend, so it jumps straight to the "billing supported"
            // path, which collects SKUs but skips store calls.
            IABOnBillingSupported();
        }

        // Ledger entries left from earlier sessions are re-sent or granted only when a player id
        // exists to validate them against.
        if(ClientCredentialsStorage.HasPlayerId) {
            ValidateStoredPurchases();
        }
    }

    /// <summary>
    /// Registered activities receive success and failure notices for every purchased or restored
    /// SKU through ForEachBuyableActivities; null is ignored.
    /// </summary>
    public static void RegisterBuyableActivity(IStoreBuyableActivity activity) {
        if(activity != null) {
            storeBuyableActivities.Add(activity);
        }
    }

    public static void UnregisterBuyableActivity(IStoreBuyableActivity activity) {
        if(activity != null) {
            storeBuyableActivities.Remove(activity);
        }
    }

    /// <summary>
    /// The flag blocks overlapping restores; the restore success and failure callbacks clear it,
    /// and so does a throwing restore call before the exception is passed on.
    /// </summary>
    public static void RestorePuchases() {
        if(!isRestoreNow) {
            isRestoreNow = true;
            try {
                OnePF.OpenIAB.restoreTransactions();
            } catch(System.Exception e) {
                isRestoreNow = false;
                throw e;
            }
        }
    }

    /// <summary>
    /// Re-running init makes OpenIAB report billing support again, which re-queries the inventory
    /// and so refreshes the SKU details.
    /// </summary>
    public static void RequestSkuDetails() {
        OnePF.OpenIAB.init(options);
    }

    public static bool IsInitialized
    {
        get { 
            Debug.LogError("PWPWPWPWPWPW Productlist init'd" + IsProductListInitialized);
            return IsProductListInitialized; }
    }

    /// <summary>
    /// Null callbacks are swapped for empty delegates so every later branch can call them without
    /// checks.
    /// </summary>
    public static void Buy(string productId, System.Action onPurchaseComplete, System.Action onPurchaseFailed) {
        onPurchaseComplete = onPurchaseComplete ?? delegate { };
        onPurchaseFailed = onPurchaseFailed ?? delegate { };

        if(string.IsNullOrEmpty(productId)) {
            Debug.LogErrorF("IAB: Failed to purchase empty product sku.");
            onPurchaseFailed();
            return;
        }

        // currentPurchaseData is cleared only at the end of BuyCoroutine or SoftBuyCoroutine, so a
        // second buy is refused until the first one finishes.
        if(currentPurchaseData != null) {
            Debug.Log("IAB: Can't buy two things simultaneously");
            onPurchaseFailed();
            return;
        }

        // The editor skips these store checks because it never fills the inventory and
        // BuyCoroutine fakes the purchase there.
        if(!Application.isEditor) {
            if(!IsProductListInitialized) {
                Debug.LogError("IAB: Billing system not initialized yet. Cannot purchase sku = " + productId);
                var noConnectionWindow = Object.Instantiate(WindowPrefabs.Instance.noConnectionWindowPrefab);
                onPurchaseFailed();
                return;
            }

            if(!skuDetails.ContainsKey(productId)) {
                Debug.LogErrorF("IAB: Info about {0} sku is not found", productId);
                onPurchaseFailed();
                return;
            }
        }

        Coroutiner.StartCoroutine(BuyCoroutine(productId, onPurchaseComplete, onPurchaseFailed));
    }

    /// <summary>
    /// Buys with in-game currency: the same single-purchase guard as Buy, but no store check, and
    /// the price is only passed to analytics.
    /// </summary>
    public static void SoftBuy(string productId, int price, System.Action onPurchaseComplete,
        System.Action onPurchaseFailed) {
        onPurchaseComplete = onPurchaseComplete ?? delegate { };
        onPurchaseFailed = onPurchaseFailed ?? delegate { };

        if(string.IsNullOrEmpty(productId)) {
            Debug.LogErrorF("IAB: Failed to purchase empty product sku.");
            onPurchaseFailed();
            return;
        }

        if(currentPurchaseData != null) {
            Debug.Log("IAB: Can't buy two things simultaneously");
            onPurchaseFailed();
            return;
        }

        Coroutiner.StartCoroutine(SoftBuyCoroutine(productId, price, onPurchaseComplete, onPurchaseFailed));
    }

    /// <summary>
    /// Merges purchases supplied from the server into the ledger; entries the ledger already holds
    /// as consumed on the client but that arrive with a different status are collected and sent
    /// back for validation.
    /// </summary>
    public static void ReceivedPurchasesFromServer(Protocol.Progress.Purchase[] purchases) {
        var newPurchases = new LinkedList<Protocol.Progress.Purchase>();
        AddOrUpdatePurchases(new LinkedList<Protocol.Progress.Purchase>(purchases), newPurchases);
        if(newPurchases.Count > 0 && ClientCredentialsStorage.HasPlayerId) {
            ClientBase<ClientProgress>.Instance.ValidatePurchases(new PurchasesBatch(newPurchases.ToArray()));
        }
    }

    private static void OnReceiveNewPlayerId() {
        ValidateStoredPurchases();
    }

    /// <summary>
    /// Raised with true or false when an OpenIAB restore finishes.
    /// </summary>
    public static event System.Action<bool> OnPurchesesRestored = delegate { };

    private static GameObject eventManager = null;
    private static OnePF.Options options = null;

    /// <summary>
    /// Both restore callbacks clear isRestoreNow so RestorePuchases can be called again.
    /// </summary>
    private static void IABOnPurchasesRestoreFailed(string error) {
        isRestoreNow = false;
        Debug.LogWarningF("IAB: purchases restoring error = {0}", error);
        if(OnPurchesesRestored != null) {
            OnPurchesesRestored(false);
        }
    }

    private static void IABOnPurchasesRestoreSucceeded() {
        isRestoreNow = false;
        Debug.LogF("IAB: purchases restored successfully.");
        if(OnPurchesesRestored != null) {
            OnPurchesesRestored(true);
        }
    }

    private static void IABOnConsumeFailed(string error) {
        Debug.LogWarningF("IAB: Error while consuming product: {0}", error);
    }

    private static void IABOnConsumeSucceeded(OnePF.Purchase purchase) {
        if(purchase != null) {
            Debug.LogF("IAB: Product consumed success: {0}", purchase.Sku);
        } else {
            Debug.LogWarningF("IAB: Null purchase in product consume.");
        }
    }

    /// <summary>
    /// The status argument is 0 when the store reports success, 1 after validation succeeds and 2
    /// for a purchase marked cracked; failures while building payment data are logged, not thrown.
    /// </summary>
    private static void TrackPurchaseInAnalytics(OnePF.Purchase purchase, int validationStatus) {
        if(purchase == null) {
            return;
        }

        try {
            var skuDetails = GetSkuDetails(purchase.Sku);
            decimal priceValue = new decimal(0);
            // If PriceValue does not parse, TryParse leaves priceValue at 0, so the payment is
            // tracked with a zero price.
            decimal.TryParse(skuDetails.PriceValue, out priceValue);
            Analytics.AnalyticsController.Instance.TrackPayment(
                new Analytics.AnalyticsController.PaymentData(
                    purchase.Sku,
                    priceValue,
                    skuDetails.CurrencyCode,
                    purchase.Token,
                    purchase.Signature,
                    validationStatus,
                    purchase.OriginalJson,
                    purchase.OrderId)
            );
        } catch(System.Exception e) {
            Debug.LogErrorF("IAB: Can't track purchase in analytics: {0}", e);
        }
    }

    private static void TrackSoftPurchaseInAnalytics(int price, GameAnalyticsTracker.InAppStatus validationStatus) {
        try {
            GameAnalyticsTracker.SoftPurchase(price, validationStatus);
        } catch(System.Exception e) {
            Debug.LogErrorF("IAB: Can't track purchase in analytics: {0}", e);
        }
    }

    /// <summary>
    /// Each activity gets its own try block, so one throwing activity does not stop the rest from
    /// being notified.
    /// </summary>
    private static void ForEachBuyableActivities(System.Action<IStoreBuyableActivity> action) {
        foreach(var buyableActivity in storeBuyableActivities) {
            try {
                Debug.LogF("IAB: Invoke for " + buyableActivity);
                action(buyableActivity);
            } catch(System.Exception e) {
                Debug.LogWarningF("IAB: Error while send buy action to activities: {0} exception: {1}", 
                    buyableActivity.GetType().Name, e.ToString());
            }
        }
    }

    /// <summary>
    /// For example "" and "none" are rejected, while any other text is passed to the store.
    /// </summary>
    private static bool IsSkuValid(string productId) {
        return !string.IsNullOrEmpty(productId) && productId != SKU_NONE;
    }

    /// <summary>
    /// consumable holds SKUs consumed at the store right after purchase; alreadyMappedSkus stops a
    /// SKU from being mapped twice when billing support is reported again.
    /// </summary>
    private static HashSet<string> consumable = new HashSet<string>();
    private static HashSet<string> alreadyMappedSkus = new HashSet<string>();
    /// <summary>
    /// The single purchase in flight; null means Buy and SoftBuy may start a new one.
    /// </summary>
    private static PurchaseData currentPurchaseData = null;
    private static HashSet<IStoreBuyableActivity> storeBuyableActivities = new HashSet<IStoreBuyableActivity>();

    /// <summary>
    /// Guards against overlapping inventory queries; the query success and failure callbacks clear
    /// it.
    /// </summary>
    private static bool isQueryInventoryNow = false;
    private static bool isRestoreNow = false;

    private static void IABOnQueryInventoryFailed(string s) {
        Debug.LogError(string.Format("IAB: Failed query inventory: {0}", s));
        isQueryInventoryNow = false;
    }

    /// <summary>
    /// Builds the product list from bank items, heroes, areas, squad slots and three player
    /// settings, and marks bank items flagged consumable, event attempts and life restores as
    /// consumable.
    /// </summary>
    private static void IABOnBillingSupported() {
        Debug.Log("IAB: Billing supported.");

        var productList = new List<string>();

        foreach(var bankItemSettings in BankItemSettings.AllInstances) {
            if(IsSkuValid(bankItemSettings.ProductId)) {
                productList.Add(bankItemSettings.ProductId);
                if(bankItemSettings.IsConsumable) {
                    consumable.Add(bankItemSettings.ProductId);
                }
            }
        }

        foreach(var heroSetting in HeroSettings.AllInstances) {
            if(IsSkuValid(heroSetting.ProductId)) {
                productList.Add(heroSetting.ProductId);
            }
        }

        for(int i = 0; i < Local.AreaSystem.Instance.Count; i++) {
            var area = Local.AreaSystem.Instance.GetByIndex(i);
            if(IsSkuValid(area.ProductId)) {
                productList.Add(area.ProductId);
            }
        }

        // Squad slot SKUs are checked only for emptiness, not against the "none" marker.
        for(int i = 0; i < SquadSettings.Instance.MaxSquadSize; i++) {
            var skuId = SquadSettings.Instance.GetSlotSku(i);
            if(!string.IsNullOrEmpty(skuId)) {
                productList.Add(skuId);
            }
        }

        var eventProductId = PlayerSettings.Instance.EventAttempsProductId;
        if(IsSkuValid(eventProductId)) {
            productList.Add(eventProductId);
            consumable.Add(eventProductId);
        }

        var treasurySlotProductId = PlayerSettings.Instance.TreasurySlotProductId;
        if(IsSkuValid(treasurySlotProductId)) {
            productList.Add(treasurySlotProductId);
        }

        var restoreLifesProductId = PlayerSettings.Instance.RestoreLifesProductId;
        if(IsSkuValid(restoreLifesProductId)) {
            productList.Add(restoreLifesProductId);
            consumable.Add(restoreLifesProductId);
        }

        // Duplicates in productList are mapped once but still passed to queryInventory.
        foreach(var sku in productList) {
            if(alreadyMappedSkus.Contains(sku)) {
                continue;
            }
            if(!Application.isEditor) {
                OnePF.OpenIAB.mapSku(sku, OnePF.OpenIAB_Android.STORE_GOOGLE, sku);
            }
            alreadyMappedSkus.Add(sku);
        }

        // A query already in progress is not repeated; its result will still update the SKU
        // details for everyone.
        if(!Application.isEditor) {
            if(!isQueryInventoryNow) {
                isQueryInventoryNow = true;
                OnePF.OpenIAB.queryInventory(productList.ToArray());
            }
        } else {
            Coroutiner.InvokeAfterDelayUnscaledDeltaTime(1f, delegate { });
        }
    }

    /// <summary>
    /// Grants a fixed list of SKUs to every activity and runs the restore follow-up, with no store
    /// or ledger involved.
    /// </summary>
    public static void FakeRestoreInApps() {
        var skusToRestore = new string[]{
            "com.elsarex.hp.area_2",
            "com.elsarex.hp.area_3",
            "com.elsarex.hp.area_4",
            "com.elsarex.hp.area_5",
            "com.elsarex.treasury_chest"
        };

        foreach(var sku in skusToRestore) {
            Debug.Log("FAKE RESTORE SKU: " + sku);
            ForEachBuyableActivities(delegate (IStoreBuyableActivity activity) {
                activity.OnBuyStoreProductSuccess(sku);
            });
        }

        PurchasesRestored();
    }

    /// <summary>
    /// Non-consumable purchases seen from inventory or a new purchase, keyed by SKU so a later one
    /// replaces the earlier.
    /// </summary>
    private static Dictionary<string, OnePF.Purchase> ownedPurchases = new Dictionary<string, OnePF.Purchase>();

    /// <summary>
    /// Does nothing unless the developer menu is enabled; each consume error is ignored so the rest
    /// are still attempted.
    /// </summary>
    public static void ForceConsumeAllOwnedPurchases() {
        if(Constants.BUILD_CONFIG.UseDeveloperMenu) {
            foreach(var purchase in ownedPurchases) {
                Debug.LogF("IAB: Force consume product {0}", purchase.Key);
                try {
                    OnePF.OpenIAB.consumeProduct(purchase.Value);
                } catch {
                    ;
                }
            }
        }
    }

    private static void IABOnBillingNotSupported(string error) {
        Debug.LogError("IAB: Billing not supported. Error = " + error);
    }

    /// <summary>
    /// Ledger JSON serializer: unknown fields are ignored, no type names are written, and
    /// non-public default constructors may be used when reading.
    /// </summary>
    private static Newtonsoft.Json.JsonSerializer jsonSerializer = new Newtonsoft.Json.JsonSerializer {
        MissingMemberHandling = Newtonsoft.Json.MissingMemberHandling.Ignore,
        ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Serialize,
        NullValueHandling = Newtonsoft.Json.NullValueHandling.Include,
        DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Include,
        ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling.Replace,
        TypeNameHandling = Newtonsoft.Json.TypeNameHandling.None,
        TypeNameAssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple,
        ConstructorHandling = Newtonsoft.Json.ConstructorHandling.AllowNonPublicDefaultConstructor
    };

    /// <summary>
    /// Store results overwrite cached details by SKU while cached SKUs the store did not return are
    /// kept, then the merged set is written to disk.
    /// </summary>
    private static void IABOnQueryInventorySucceeded(OnePF.Inventory inventory) {
        Debug.LogF("IAB: IABOnQueryInventorySucceeded OK");
        isQueryInventoryNow = false;

        foreach(var item in inventory.GetAllAvailableSkus()) {
            Debug.LogF("IAB: sku {0} title {1} type {2} price {3} priceValue {4} currency {5}",
                item.Sku, item.Title, item.Type, item.Price, item.PriceValue, item.CurrencyCode);
            if(item != null) {
                skuDetails[item.Sku] = item;
            }
        }

        SaveSkuDetailsToCache();

        Coroutiner.StartCoroutine(ComputeAllPurchases(inventory.GetAllPurchases()));
    }

    /// <summary>
    /// Consumables are consumed at the store right away and all others are remembered as owned;
    /// every purchase, either kind, is still converted and added to the ledger.
    /// </summary>
    private static System.Collections.IEnumerator ComputeAllPurchases(List<OnePF.Purchase> allPurchases) {
        var hapPurchases = new LinkedList<Protocol.Progress.Purchase>();

        Debug.LogF("IAB: purchases count = {0}", allPurchases.Count);
        foreach(var purchase in allPurchases) {
            if(consumable.Contains(purchase.Sku)) {
                Debug.LogF("IAB: Consume from queryInventory product {0}", purchase.Sku);
                OnePF.OpenIAB.consumeProduct(purchase);
            } else {
                Debug.Log("IAB: Owned sku: " + purchase.Sku);
                ownedPurchases[purchase.Sku] = purchase;
            }

            // Yielding the conversion coroutine makes purchases convert one after another, so
            // hapPurchases is complete before the ledger merge below.
            yield return ConvertPurchaseForServer(purchase, delegate (Protocol.Progress.Purchase p) {
                hapPurchases.AddLast(p);
            });
        }

        // Marked only after every conversion has returned, so Buy stays blocked until owned
        // purchases are in the ledger.
        IsProductListInitialized = true;

        AddOrUpdatePurchases(hapPurchases);

        // Any purchase found on the store counts as a restore and may skip the tutorial.
        if(allPurchases.Count > 0) {
            PurchasesRestored();
        }
    }

    /// <summary>
    /// A player with restored purchases and an unfinished tutorial is sent straight to the hub with
    /// the tutorial skipped and its panel hidden.
    /// </summary>
    private static void PurchasesRestored() {
        if(Local.PlayerProgress.Instance != null && !Local.PlayerProgress.Instance.Tutorial.IsComplete) {
            Debug.Log("Skip tutorial after restore purchases.");
            TutorialBase.Skip();
            StateManager.SetState(StateManager.State.Hub, true);
            TutorialPanel.Hide(null);
        }
    }

    private static bool IsSkuDetailsCacheExists() {
        return File.Exists(SkuDetailsCacheFilePath);
    }

    /// <summary>
    /// Restored transactions are granted to activities directly, without passing through the
    /// ledger.
    /// </summary>
    private static void IABOnRestoreTransaction(string purchaseSku) {
        ForEachBuyableActivities(delegate (IStoreBuyableActivity activity) {
            activity.OnBuyStoreProductSuccess(purchaseSku);
        });
    }

    /// <summary>
    /// Setting Failed ends BuyCoroutine's wait for the store, and activities are told which SKU
    /// failed.
    /// </summary>
    private static void IABOnPurchaseFailed(int i, string s) {
        Debug.Log(string.Format("IAB: Purchase failed i: {0} s: {1}", i, s));

        if(currentPurchaseData != null && currentPurchaseData.IsDataValid) {
            currentPurchaseData.ChangeStatus(PurchaseStatus.Failed);
            ForEachBuyableActivities(delegate (IStoreBuyableActivity activity) {
                activity.OnBuyStoreProductFail(currentPurchaseData.Sku);
            });
        }
    }

    /// <summary>
    /// Moving the in-flight purchase to Validation releases BuyCoroutine's store wait and starts
    /// its validation wait; the ledger validation below later sets the final status.
    /// </summary>
    private static void IABOnPurchaseSucceeded(OnePF.Purchase purchase) {
        Debug.Log(string.Format("IAB: Purchase succsess sku: {0} orderId: {1} time: {2}",
            purchase.Sku, purchase.OrderId, purchase.PurchaseTime));
        Debug.Log("IAB Original json: " + purchase.OriginalJson);

        if(currentPurchaseData != null && currentPurchaseData.IsDataValid) {
            currentPurchaseData.FetchPurchase(purchase);
            currentPurchaseData.ChangeStatus(PurchaseStatus.Validation);
            TrackPurchaseInAnalytics(currentPurchaseData.Purchase, 0);
        }

        // Consumables are consumed at once so the same SKU can be bought again; others are kept in
        // ownedPurchases.
        if(consumable.Contains(purchase.Sku)) {
            Debug.LogWarningF("IAB: Consume product = {0}", purchase.Sku);
            OnePF.OpenIAB.consumeProduct(purchase);
        } else {
            ownedPurchases[purchase.Sku] = purchase;
        }

        // The converted purchase goes into the ledger, which writes it and runs
        // ValidateStoredPurchases, sending it to the server.
        ConvertPurchaseForServer(purchase, delegate (Protocol.Progress.Purchase p) {
            AddOrUpdatePurchase(p);

            // A SKU that matches any squad slot is reported to analytics as a slot opened by
            // in-app purchase.
            for(int i = 0; i < SquadSettings.Instance.MaxSquadSize; i++) {
                var skuId = SquadSettings.Instance.GetSlotSku(i);
                if(purchase.Sku == skuId) {
                    GameAnalyticsTracker.OpenPartySlot(GameAnalyticsTracker.ObtainType.InApp, Local.PlayerProgress.Instance.Diamond);
                }
            }
        });
    }

    /// <summary>
    /// Walks the ledger: every entry not yet consumed on the client is sent to the server, entries
    /// the server has delivered are granted or marked cracked and then set to ConsumedOnClient, and
    /// the retry tracker is started or stopped to match.
    /// </summary>
    private static void ValidateStoredPurchases() {
        if(!ClientCredentialsStorage.HasPlayerId) {
            Debug.LogError("IAB: Cannot validate stored purchases with empty PlayerId");
            return;
        }

        PurchasesBatch currentPurchases = null;
        const int tryCount = 3;
        // ReadCurrentPurchases returns null only when deserialization fails; up to three reads are
        // tried before giving up.
        for(int i = 0; i < tryCount; ++i) {
            currentPurchases = ReadCurrentPurchases();
            if(currentPurchases != null) {
                break;
            }
        }

        var notValidatedPurchases = new LinkedList<Protocol.Progress.Purchase>();
        if(currentPurchases != null) {
            foreach(var purchase in currentPurchases.Purchases) {
                // DeliveredToClient entries are collected here too, before they are set to
                // consumed below, so the server also receives them in this batch.
                if(purchase.CurrentStatus != Protocol.Progress.Purchase.Status.ConsumedOnClient) {
                    notValidatedPurchases.AddLast(purchase);
                }
                if(purchase.CurrentStatus == Protocol.Progress.Purchase.Status.DeliveredToClient) {
                    var purchaseStatus = PurchaseStatus.Failed;
                    var purchaseIsCracked = false;
                    // Any validation result other than Invalid, including Unknown, counts as a
                    // success and is granted at once, then progress is saved.
                    if(purchase.CurrentValidationResult != Protocol.Progress.Purchase.ValidationResult.Invalid) {
                        purchaseStatus = PurchaseStatus.Successfull;
                        Debug.LogF("IAB: Apply after success validaion product with sku: {0}", purchase.ProductSku);
                        ForEachBuyableActivities(delegate (IStoreBuyableActivity activity) {
                            activity.OnBuyStoreProductSuccess(purchase.ProductSku);
                        });
                        Local.PlayerProgress.Instance.Save();
                    } else {
                        purchaseIsCracked = true;
                    }

                    // Updating the in-flight purchase is what ends BuyCoroutine's validation wait
                    // with success or failure.
                    if(currentPurchaseData != null && currentPurchaseData.Sku == purchase.ProductSku) {
                        currentPurchaseData.ChangeStatus(purchaseStatus);
                        if(purchaseIsCracked)
                            currentPurchaseData.MarkAsCracked();
                    }
                    purchase.ChangeStatusTo(Protocol.Progress.Purchase.Status.ConsumedOnClient);
                }
            }

            for(int i = 0; i < tryCount; ++i) {
                if(WriteCurrentPurchases(currentPurchases)) {
                    break;
                }
            }

            // While anything is unvalidated the tracker keeps resending; once the ledger is fully
            // consumed it is stopped.
            if(notValidatedPurchases.Count > 0) {
                ClientBase<ClientProgress>.Instance.ValidatePurchases(new PurchasesBatch(notValidatedPurchases.ToArray()));
                StartTrackingUnvalidatedPurchases();
            } else {
                StopTrackingUnvalidatedPurchases();
            }
        } else {
            Debug.LogError("FATAL ERROR while reading purchases from client!");
        }
    }

    /// <summary>
    /// An empty or missing pref gives an empty batch rather than null, so a fresh install is not
    /// treated as a read failure.
    /// </summary>
    private static PurchasesBatch ReadCurrentPurchases() {
        var jsonPurchasesString = PlayerPrefs.GetString(PREFS_PURCHASES, string.Empty);
        PurchasesBatch purchasesBatch = null;
        if(string.IsNullOrEmpty(jsonPurchasesString)) {
            purchasesBatch = new PurchasesBatch(new Protocol.Progress.Purchase[0]);
        } else {
            using(var stringReader = new StringReader(jsonPurchasesString)) {
                try {
                    purchasesBatch = jsonSerializer.Deserialize(stringReader, typeof(PurchasesBatch)) as PurchasesBatch;
                } catch(System.Exception e) {
                    Debug.LogErrorF("IAB: Error while deserialize json purchases batch on client store: " + e);
                }
            }
        }
        return purchasesBatch;
    }

    /// <summary>
    /// Returns true only after the JSON has been stored and PlayerPrefs saved; callers retry up to
    /// three times on false.
    /// </summary>
    private static bool WriteCurrentPurchases(PurchasesBatch purchases) {
        using(var stringWriter = new StringWriter()) {
            try {
                jsonSerializer.Serialize(stringWriter, purchases);
                var json = stringWriter.GetStringBuilder().ToString();
                PlayerPrefs.SetString(PREFS_PURCHASES, json);
                PlayerPrefs.Save();
                return true;
            } catch(System.Exception e) {
                Debug.LogErrorF("IAB: Error while serialize and save json purchases batch on client store: " + e);
            }
        }
        return false;
    }

    /// <summary>
    /// The id is the SHA-1 hex of SKU and token joined, so the same store purchase always gets the
    /// same id and the ledger can match repeats of it.
    /// </summary>
    private static string ComputePurchaseId(OnePF.Purchase purchase) {
        return SHA.SHA1HexString(System.Text.Encoding.UTF8.GetBytes(purchase.Sku + purchase.Token));
    }

    /// <summary>
    /// Builds a ledger entry in state SavedOnClient with an Unknown validation result, priced in
    /// USD; onConvert may run later, when the returned coroutine finishes.
    /// </summary>
    private static UnityEngine.Coroutine ConvertPurchaseForServer(OnePF.Purchase purchase,
        System.Action<Protocol.Progress.Purchase> onConvert) {
        if(purchase == null || onConvert == null) {
            return null;
        }

        var skuDetails = GetSkuDetails(purchase.Sku);
        decimal priceValue = new decimal(0);
        // For example a PriceValue of "4.99" with currency "EUR" is converted to USD; an
        // unparsable value is sent as 0.
        decimal.TryParse(skuDetails.PriceValue, out priceValue);

        return CurrencyConverter.ConvertToUSD(skuDetails.CurrencyCode, (double)priceValue, delegate (double price) {
                onConvert(new Protocol.Progress.Purchase(
                    ComputePurchaseId(purchase),
                    purchase.Sku,
                    ClientStore,
                    Protocol.Progress.Purchase.Status.SavedOnClient,
                    Protocol.Progress.Purchase.ValidationResult.Unknown,
                    purchase.Token,
                    purchase.Signature,
                    price
                ));
            },
            delegate () {
                onConvert(new Protocol.Progress.Purchase(
                    ComputePurchaseId(purchase),
                    purchase.Sku,
                    ClientStore,
                    Protocol.Progress.Purchase.Status.SavedOnClient,
                    Protocol.Progress.Purchase.ValidationResult.Unknown,
                    purchase.Token,
                    purchase.Signature,
                    0.0
                ));
            });
    }

    /// <summary>
    /// Wraps one purchase in a list so the single-item path shares the merge, write and validation
    /// steps.
    /// </summary>
    private static void AddOrUpdatePurchase(Protocol.Progress.Purchase newPurchase) {
        var newPurchases = new LinkedList<Protocol.Progress.Purchase>();
        newPurchases.AddLast(newPurchase);
        AddOrUpdatePurchases(newPurchases);
    }

    /// <summary>
    /// Merges by PurchaseId: new ids are appended, an existing entry is replaced unless it is
    /// already ConsumedOnClient, and consumed entries that arrive with a different status go into
    /// updatedDuplicates when that list is given.
    /// </summary>
    private static void AddOrUpdatePurchases(LinkedList<Protocol.Progress.Purchase> newPurchases,
        LinkedList<Protocol.Progress.Purchase> updatedDuplicates = null) {
        if(newPurchases == null || newPurchases.Count < 1) {
            return;
        }

        PurchasesBatch currentPurchases = null;
        const int tryCount = 3;
        for(int i = 0; i < tryCount; ++i) {
            currentPurchases = ReadCurrentPurchases();
            if(currentPurchases != null) {
                break;
            }
        }

        if(currentPurchases != null) {
            var writePurchases = new List<Protocol.Progress.Purchase>(currentPurchases.Purchases);
            foreach(var newPurchase in newPurchases) {
                if(newPurchase == null) {
                    continue;
                }

                // Linear search; the first ledger entry with the same id wins.
                var existedPurchaseIndex = -1;
                for(int i = 0; i < writePurchases.Count; i++) {
                    if(writePurchases[i].PurchaseId == newPurchase.PurchaseId) {
                        existedPurchaseIndex = i;
                        break;
                    }
                }

                if(existedPurchaseIndex < 0) {
                    writePurchases.Add(newPurchase);
                    Debug.LogF("IAB: Add new purchase: {0}", newPurchase);
                } else {
                    var existedPurchase = writePurchases[existedPurchaseIndex];
                    if(existedPurchase.CurrentStatus != Protocol.Progress.Purchase.Status.ConsumedOnClient) {
                        writePurchases[existedPurchaseIndex] = newPurchase;
                        Debug.LogF("IAB: Update purchase status. New purchase: {0} Old purchase: {1}", newPurchase, existedPurchase);
                    } else if(updatedDuplicates != null && existedPurchase.CurrentStatus != newPurchase.CurrentStatus) {
                        Debug.LogF("IAB: Add purchase to consumed list: {0}", newPurchase);
                        updatedDuplicates.AddLast(newPurchase);
                    }
                }

                // This runs after the entry is placed in writePurchases and before the write, so a
                // server-validated entry is stored as DeliveredToClient and granted by the
                // ValidateStoredPurchases call below.
                if(newPurchase.CurrentStatus == Protocol.Progress.Purchase.Status.Validated) {
                    newPurchase.ChangeStatusTo(Protocol.Progress.Purchase.Status.DeliveredToClient);
                }
            }

            var purchases = writePurchases.ToArray();
            for(int i = 0; i < tryCount; ++i) {
                if(WriteCurrentPurchases(new PurchasesBatch(purchases))) {
                    break;
                }
            }

            // Validating right after writing grants delivered entries and sends new ones to the
            // server in the same call.
            ValidateStoredPurchases();
        } else {
            // With no readable ledger, the purchases are granted straight to activities instead of
            // being tracked.
            Debug.LogError("FATAL ERROR while reading purchases from client!");
            foreach(var purchase in newPurchases) {
                ForEachBuyableActivities(delegate (IStoreBuyableActivity activity) {
                    activity.OnBuyStoreProductSuccess(purchase.ProductSku);
                });
            }
        }
    }

    /// <summary>
    /// Only one tracker runs at a time; the field holds its enumerator so
    /// StopTrackingUnvalidatedPurchases can stop it.
    /// </summary>
    private static void StartTrackingUnvalidatedPurchases() {
        if(unvalidatedPurchasesTracker == null) {
            Debug.LogWarningF("IAB: Start tracking unvalidated purchases");
            Coroutiner.StartCoroutine(unvalidatedPurchasesTracker = TrackingUnvalidatedPurchases());
        }
    }

    private static void StopTrackingUnvalidatedPurchases() {
        if(unvalidatedPurchasesTracker != null) {
            Debug.LogWarningF("IAB: Stop tracking unvalidated purchases");
            Coroutiner.StopCoroutine(unvalidatedPurchasesTracker);
            unvalidatedPurchasesTracker = null;
        }
    }

    private static IEnumerator unvalidatedPurchasesTracker = null;

    /// <summary>
    /// Waits 15 seconds before each of the first three resends and 45 seconds after that, counting
    /// unscaled time so pauses do not delay it; for example resends fall at about 15, 30, 45, 90
    /// and 135 seconds.
    /// </summary>
    private static IEnumerator TrackingUnvalidatedPurchases() {
        var counter = 0;
        while(true) {
            for(var timeout = counter < 3 ? 15f : 45f; timeout > 0f; timeout -= Time.unscaledDeltaTime) {
                yield return null;
            }
            counter++;
            if(ClientCredentialsStorage.HasPlayerId) {
                Debug.LogWarningF("IAB: Resend unvalidated purchases by tracker");
                ValidateStoredPurchases();
            }
        }
    }

    /// <summary>
    /// Shows a wait window, buys through the store, then waits up to 60 seconds for the ledger
    /// validation to set a final status before calling the matching callback and clearing
    /// currentPurchaseData.
    /// </summary>
    private static IEnumerator BuyCoroutine(string productId, System.Action onPurchaseComplete, System.Action onPurchaseFailed) {
        currentPurchaseData = new PurchaseData(PurchaseStatus.InProgress, productId);
        Local.PlayerProgress.Instance.TransactionID = 1;
        var waitWindow = Object.Instantiate(WindowPrefabs.Instance.waitingForConnectionWindow);
        yield return new WaitForSeconds(1f);
        Debug.LogF("IAB: Start purchase of sku = {0}", productId);
        // The editor fakes success after 1.5 seconds and grants the SKU directly, with no store or
        // server step.
        if(Application.isEditor) {
            var fakePurchaseDelay = 1.5f;
            while(fakePurchaseDelay > 0f) {
                fakePurchaseDelay -= Time.unscaledDeltaTime;
                yield return null;
            }
            currentPurchaseData.ChangeStatus(PurchaseStatus.Successfull);
            ForEachBuyableActivities(delegate (IStoreBuyableActivity activity) {
                activity.OnBuyStoreProductSuccess(productId);
            });
        } else {
            OnePF.OpenIAB.purchaseProduct(productId, string.Empty);

            // Left when IABOnPurchaseSucceeded sets Validation or IABOnPurchaseFailed sets Failed.
            while(currentPurchaseData.Status == InApps.Store.PurchaseStatus.InProgress) {
                yield return null;
            }

            yield return new WaitForSeconds(1f);
            Debug.LogF("IAB: Validate purchase of sku = {0}", productId);
            var timeoutSeconds = 60f;
            // Starting at 0 makes the first ping go out on the first loop frame, then every 10
            // seconds while waiting.
            var pingProgressTimeOut = 0f;

            while(currentPurchaseData.Status == InApps.Store.PurchaseStatus.Validation && timeoutSeconds > 0f) {
                timeoutSeconds -= Time.unscaledDeltaTime;
                pingProgressTimeOut -= Time.unscaledDeltaTime;
                // After 20 of the 60 seconds the window's exit button is enabled so the player can
                // leave the wait.
                if(timeoutSeconds < 40f && !waitWindow.SystemButtonCloseAllow) {
                    waitWindow.SetEnabledExitButton(true);
                    waitWindow.SystemButtonCloseAllow = true;
                }
                if(pingProgressTimeOut < 0f) {
                    pingProgressTimeOut = 10f;
                    HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.Ping().NeedResponse = true;
                }
                yield return null;
            }
        }
        // Still in Validation means the wait timed out; the buy is reported as failed, a
        // deferred-purchase message is shown and the tracker keeps resending, so a late validation
        // is still granted to activities.
        if(currentPurchaseData.Status == InApps.Store.PurchaseStatus.Validation) {
            Debug.LogWarningF("IAB: Stop validation waiting by timeout. Show user message.");
            currentPurchaseData.ChangeStatus(PurchaseStatus.Failed);
            var dialog = Object.Instantiate(WindowPrefabs.Instance.textDialogPrefab);
            dialog.Show(
                Localizer.Instance.Localize("inapp_deferred_title_loc_key"),
                Localizer.Instance.Localize("inapp_deferred_text_loc_key"), "OK"
            );
            dialog.OverrideWindowSortingOrder(10);
            StartTrackingUnvalidatedPurchases();
        } else {
            Debug.LogF("IAB: Validation done of sku = {0}", productId);
        }

        yield return null;

        if(waitWindow != null) {
            waitWindow.Close();
            waitWindow = null;
        }

        // The extra frame after closing the wait window comes before the callbacks run.
        yield return null;
        if(currentPurchaseData.Status == PurchaseStatus.Successfull) {
            Debug.LogF("IAB: Purchase OK of sku = {0}", productId);
            try {
                onPurchaseComplete();
            } catch(System.Exception e) {
                Debug.LogErrorF("Exception while onPurchaseComplete: {0}", e);
            }

            if(!Application.isEditor) {
                TrackPurchaseInAnalytics(currentPurchaseData.Purchase, 1);
            }
        } else {
            Debug.LogErrorF("IAB: Purchase FAILED of sku = {0} isCracked = {1}", productId, currentPurchaseData.IsCrackedPurchase);
            try {
                onPurchaseFailed();
            } catch(System.Exception e) {
                Debug.LogErrorF("Exception while onPurchaseFailed: {0}", e);
            }

        }

        // The cracked dialog is shown in addition to the failure callback, since a cracked
        // purchase is also set to Failed.
        if(currentPurchaseData.IsCrackedPurchase) {
            var dialog = Object.Instantiate(WindowPrefabs.Instance.textDialogPrefab);
            dialog.Show(Localizer.Instance.Localize("cheater_inapp_title_loc_key"),
                Localizer.Instance.Localize("cheater_inapp_text_loc_key"), "OK");
            dialog.OverrideWindowSortingOrder(10);

            if(!Application.isEditor) {
                TrackPurchaseInAnalytics(currentPurchaseData.Purchase, 2);
            }
        }

        // Clearing here lets the next Buy or SoftBuy start.
        currentPurchaseData = null;
    }

    /// <summary>
    /// Always succeeds after about two seconds of waiting, granting the SKU to activities; the
    /// price is used only for analytics.
    /// </summary>
    private static IEnumerator SoftBuyCoroutine(string productId, int price, System.Action onPurchaseComplete,
        System.Action onPurchaseFailed) {
        currentPurchaseData = new PurchaseData(PurchaseStatus.InProgress, productId);
        Local.PlayerProgress.Instance.TransactionID = 1;
        var waitWindow = Object.Instantiate(WindowPrefabs.Instance.waitingForConnectionWindow);
        yield return new WaitForSeconds(0.5f);
        Debug.LogF("IAB: Start soft purchase of sku = {0}", productId);

        var fakePurchaseDelay = 1.5f;
        while(fakePurchaseDelay > 0f) {
            fakePurchaseDelay -= Time.unscaledDeltaTime;
            yield return null;
        }

        currentPurchaseData.ChangeStatus(PurchaseStatus.Successfull);
        ForEachBuyableActivities(delegate (IStoreBuyableActivity activity) {
            activity.OnBuyStoreProductSuccess(productId);
        });

        yield return null;

        if(waitWindow != null) {
            waitWindow.Close();
            waitWindow = null;
        }

        yield return null;
        if(currentPurchaseData.Status == PurchaseStatus.Successfull) {
            Debug.LogF("IAB: Soft Purchase OK of sku = {0}", productId);
            try {
                onPurchaseComplete();
            } catch(System.Exception e) {
                Debug.LogErrorF("Exception while onPurchaseComplete: {0}", e);
            }
            TrackSoftPurchaseInAnalytics(price, GameAnalyticsTracker.InAppStatus.ValidPurchase);
        } else {
            Debug.LogErrorF("IAB: Soft Purchase FAILED of sku = {0} isCracked = {1}", productId,
                currentPurchaseData.IsCrackedPurchase);
            try {
                onPurchaseFailed();
            } catch(System.Exception e) {
                Debug.LogErrorF("Exception while onPurchaseFailed: {0}", e);
            }
        }

        // Only ValidateStoredPurchases can mark the in-flight data cracked, when a ledger entry
        // with the same SKU comes back Invalid.
        if(currentPurchaseData.IsCrackedPurchase) {
            var dialog = Object.Instantiate(WindowPrefabs.Instance.textDialogPrefab);
            dialog.Show(Localizer.Instance.Localize("cheater_inapp_title_loc_key"),
                Localizer.Instance.Localize("cheater_inapp_text_loc_key"), "OK");
            dialog.OverrideWindowSortingOrder(10);
            TrackSoftPurchaseInAnalytics(price, GameAnalyticsTracker.InAppStatus.InvalidPurchase);
        }

        currentPurchaseData = null;
    }

    /// <summary>
    /// For example pack id 7 gives "SKU_ID_7".
    /// </summary>
    private static string GetSkuById(int packId) {
        return SKU_PREFIX + packId;
    }

    /// <summary>
    /// For example "SKU_ID_42" gives 42, while "SKU_ID_x" or any SKU without the prefix gives
    /// defaultValue.
    /// </summary>
    private static int GetIdBySku(string sku, int defaultValue = -1) {
        if(!string.IsNullOrEmpty(sku) && sku.StartsWith(SKU_PREFIX)) {
            int result;
            if(int.TryParse(sku.Substring(SKU_PREFIX.Length, sku.Length - SKU_PREFIX.Length), out result)) {
                return result;
            }

            return defaultValue;
        }

        return defaultValue;
    }

    /// <summary>
    /// Nothing changes when the file is missing or fails to read; otherwise the details are cleared
    /// and replaced by the cached set.
    /// </summary>
    private static void LoadSkuDetailsFromCache() {
        if(!IsSkuDetailsCacheExists()) {
            return;
        }

        SkuDetailsCacheWrapper cachedSkuDetails = null;

        try {
            string readData = null;
            using(FileStream fileStream = new FileStream(SkuDetailsCacheFilePath, FileMode.Open, FileAccess.Read)) {
                using(StreamReader reader = new StreamReader(fileStream)) {
                    readData = reader.ReadToEnd();
                }
            }
            cachedSkuDetails = Local.Manager.Deserialize<SkuDetailsCacheWrapper>(readData);
        } catch(System.Exception e) {
            Debug.LogWarning(string.Format("[Store](LoadCachedSkuDetails): Exception at skuDetails loading from disk: {0}",
                e.Message));
            return; //Rolling back to request from server
        }

        if(cachedSkuDetails != null) {
            skuDetails.Clear();
            foreach(var detail in cachedSkuDetails.GetAsSkuDetails()) {
                skuDetails.Add(detail.Sku, detail);
            }
        }
    }
    private static Dictionary<string, OnePF.SkuDetails> skuDetails = new Dictionary<string, OnePF.SkuDetails>();

    /// <summary>
    /// FileMode.Create replaces any earlier cache file with the full current set of details.
    /// </summary>
    private static void SaveSkuDetailsToCache() {
        try {
            var serializedSkuDetailsCache = Local.Manager.Serialize(new SkuDetailsCacheWrapper(skuDetails.Values.ToArray()));
            using(FileStream fileStream = new FileStream(SkuDetailsCacheFilePath, FileMode.Create, FileAccess.Write)) {
                using(StreamWriter writer = new StreamWriter(fileStream)) {
                    writer.Write(serializedSkuDetailsCache);
                    writer.Flush();
                }
            }
        } catch(System.Exception e) {
            Debug.LogWarning(string.Format("[Store](SaveCacheSkuDetails): Exception at skuDetails save on disk: {0}",
                e.Message));
        }

        Debug.Log("[Store](SaveCacheSkuDetails): sku details are saved to cache file!");
    }

    /// <summary>
    /// State of the purchase in flight: InProgress until the store answers, then Validation or
    /// Failed, and Successfull or Failed once validation or its timeout decides.
    /// </summary>
    private sealed class PurchaseData {
        public PurchaseData(PurchaseStatus status, string sku) {
            Status = status;
            Sku = sku;
        }

        public PurchaseStatus Status { get; private set; }
        public string Sku { get; private set; }

        /// <summary>
        /// Billing callbacks act on the in-flight data only when it carries a non-empty SKU.
        /// </summary>
        public bool IsDataValid {
            get {
                return !string.IsNullOrEmpty(Sku);
            }
        }

        public bool IsCrackedPurchase { get; private set; }

        /// <summary>
        /// Set only when the store reports success, so it stays null for editor, soft and failed
        /// purchases.
        /// </summary>
        public OnePF.Purchase Purchase { get; private set; }
        public string OrderId {
            get {
                return Purchase == null ? string.Empty : Purchase.OrderId;
            }
        }

        public void ChangeStatus(PurchaseStatus newStatus) {
            Status = newStatus;
        }

        public void FetchPurchase(OnePF.Purchase purchase) {
            Purchase = purchase;
        }

        public void MarkAsCracked() {
            IsCrackedPurchase = true;
        }
    }

    private enum PurchaseStatus {
        InProgress,
        Validation,
        Successfull,
        Failed
    }
}
}
