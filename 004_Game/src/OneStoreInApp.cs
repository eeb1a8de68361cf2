/*
 * Wraps the OpenIAB billing plugin in a static facade. Items are registered and mapped to store
 * SKUs, inventory queries fill in their store fields, and purchase results are sent to subscribers
 * as EventData. ReceiveItemsInfo and RestorePurchases only start initialisation while readyToUse
 * is false, so they must be called again after the plugin reports billing support. The static
 * currentItem marks the single purchase in flight and paused marks a running store operation;
 * result handlers clear both. A store purchase reaches ApplyPurchase only through
 * PurchaseVerificationSuccessfully, which is called directly for non-consumables already recorded
 * in PlayerPrefs, while PurchaseVerificationFailed blacklists the token instead.
 */
using OnePF;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Elsarex.Framework;
/// <summary>
/// InAppBilling via OnepPF OpenIAB plugin.
/// </summary>
public static class IAP
{
    /// <summary>
    /// Kinds of notification carried by EventData; Pause and UnPause bracket each store operation
    /// started here.
    /// </summary>
    public enum Event
    {
        UnknownEvent = 0,
        ProductListReceived = 1,
        RestoreSuccessful = 2,
        RestoreFailed = 3,
        PurchaseSuccessful = 4,
        PurchaseFailed = 5,
        PurchaseCanceled = 6,
        PurchaseRestored = 7,
        Pause = 8,
        UnPause = 9,
    }

    /// <summary>
    /// Product set up in the inspector by ID and consumable flag; the other fields keep their
    /// defaults until the inventory query calls SetFields.
    /// </summary>
    [System.Serializable]
    public sealed class Item
    {
        [SerializeField]
        private string productIdentifier = string.Empty;
        public string ID { get { return productIdentifier;} }

        [SerializeField]
        private bool consumable = true;
        private string title = string.Empty;
        private string description = string.Empty;
        private string price = string.Empty;
        private string currencySymbol = string.Empty;
        private string currencyCode = string.Empty;
        /// <summary>
        /// Shown until the store price arrives through SetFields.
        /// </summary>
        private string formattedPrice = "n/a";

        public event System.Action OnReceiveInfo;

        public string Title { get { return title; } }
        public string Description { get { return description; } }
        public string FormattedPrice { get { return formattedPrice; } }
        /// <summary>
        /// Numeric part of the store price made by CropPrice, while FormattedPrice keeps the store
        /// text unchanged.
        /// </summary>
        public string CroppedPrice { get { return price; } }
        public string CurrencyCode { get { return currencyCode; } }
        public string CurrencySymbol { get { return currencySymbol; } }
        public bool Consumable { get { return consumable; } }

        /// <summary>
        /// Called from the inventory handler with store data; OnReceiveInfo subscribers run after
        /// every field is updated, so they read the new values.
        /// </summary>
        public void SetFields(string id, string title, string description, string price, string currencyCode, string currencySymbol)
        {
            productIdentifier = id;
            this.title = title;
            this.description = description;
            this.price = CropPrice(price);
            this.currencySymbol = currencySymbol;
            this.currencyCode = currencyCode;
            this.formattedPrice = price;

            if (OnReceiveInfo != null)
                OnReceiveInfo();
        }

        public override string ToString()
        {
            return this.ID;
        }

        /// <summary>
        /// Extracts the number from a store price string. The first digit starts the integer part,
        /// and the first '.' or ',' after it switches to the fraction. Any later non-digit ends the
        /// scan. A fraction of "0" or "00" is dropped and any other is joined with '.', so "$4.99"
        /// gives "4.99" and "5,00" gives "5".
        /// </summary>
        static string CropPrice(string price)
        {
            string resultCroppedPrice = string.Empty;
            string afterMointPart = string.Empty;
            bool pointWasFound = false;
            bool pointWasPassed = false;

            for (int ia = 0; ia < price.Length; ia++)
            {
                // Skipped characters do not end the scan, so a space inside the digits is ignored:
                // "1 234.50" yields "1234.50".
                if ((price[ia] < '0' || price[ia] > '9') && (price[ia] != '.' && price[ia] != ','))
                    continue;

                int code = price[ia];

                // if nothing found yet - search digit
                // digit found cuts other characters (dollar sign, etc.)
                if (!pointWasFound)
                {
                    // Separators seen before the first digit leave both flags false and add
                    // nothing.
                    if (code <= '9' && code >= '0')
                        pointWasFound = true;
                }

                if (pointWasPassed)
                {
                    if (code > '9' || code < '0')
                        break;
                    else
                        afterMointPart += price[ia];
                }
                else
                {
                    if (pointWasFound)
                    {
                        // The separator itself is not kept; the fraction is joined with '.' at the
                        // end.
                        pointWasPassed = code == '.' || code == ',';
                        // decimal search ends with first non-digit char
                        if ((code > '9' || code < '0') && !pointWasPassed)
                            break;

                        if (pointWasPassed)
                            continue;

                        resultCroppedPrice += price[ia];
                    }
                }
            }

            // Zero fractions are dropped so whole prices have no decimals; a fraction such as "50"
            // is kept as written.
            if (afterMointPart.Length > 0 && afterMointPart != "00" && afterMointPart != "0")
                resultCroppedPrice += '.' + afterMointPart;

            return resultCroppedPrice;
        }
    }

    /// <summary>
    /// Data passed to subscribers: the event kind and the registered Item it concerns, or null for
    /// events not tied to a product.
    /// </summary>
    public sealed class EventData
    {
        public EventData(IAP.Event e, IAP.Item item)
        {
            this.e = e;
            this.item = item;
        }

        public IAP.Event Event { get { return e; } }
        public IAP.Item Item { get { return item; } }

        private IAP.Event e;
        private IAP.Item item;
    }

    /// <summary>
    /// These strings travel as the purchase's developer payload and later decide whether a verified
    /// purchase is consumed.
    /// </summary>
    private const string CONSUMABLE = "consumable";
    private const string NON_CONSUMABLE = "non_consumable";
    /// <summary>
    /// PlayerPrefs prefix for rejected tokens: blacklist_gems holds the count for SKU gems, and
    /// blacklist_gems0, blacklist_gems1 and so on hold the tokens.
    /// </summary>
    private const string BLACKLIST = "blacklist_";
    /// <summary>
    /// Registered items in registration order; idToItem indexes the same items by ID, and both are
    /// updated together.
    /// </summary>
    private static List<Item> receivedItems = new List<Item>();
    private static Dictionary<string, Item> idToItem = new Dictionary<string, Item>();
    static bool productsReceived = false;
    static PublisherMass<IAP.EventData> events = new PublisherMass<IAP.EventData>();
    public static bool IsProductsReceived { get { return productsReceived; } }
    /// <summary>
    /// ID of the purchase in flight; while it is non-null, Buy is ignored and queued PurchaseWorker
    /// coroutines keep waiting.
    /// </summary>
    static string currentItem = null;
    static bool readyToUse = false;
    /// <summary>
    /// True from PauseOperation until UnPauseOperation; new store calls start only while it is
    /// false.
    /// </summary>
    static bool paused = false;
    /// <summary>
    /// SKUs of purchases already owned when inventory was queried, so that ApplyPurchase reports
    /// them as restored rather than new.
    /// </summary>
    static HashSet<string> restored = new HashSet<string>();

    /// <summary>
    /// Runs once, on first use of IAP: it reuses or creates the OpenIABEventManager object and
    /// hooks the plugin callbacks to the handlers below.
    /// </summary>
    static IAP()
    {
        GameObject eventManager = GameObject.Find(typeof(OpenIABEventManager).ToString());
        if (eventManager == null)
        {
            eventManager = new GameObject("OpenIABEventManager");
            eventManager.AddComponent<OpenIABEventManager>();
        }

        OpenIABEventManager.billingSupportedEvent += BillingSupportedEvent;
        OpenIABEventManager.billingNotSupportedEvent += BillingNotSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent += QueryInventorySucceededEvent;
        OpenIABEventManager.queryInventoryFailedEvent += QueryInventoryFailedEvent;
        OpenIABEventManager.purchaseSucceededEvent += PurchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent += PurchaseFailedEvent;
        OpenIABEventManager.consumePurchaseSucceededEvent += ConsumePurchaseSucceededEvent;
        OpenIABEventManager.consumePurchaseFailedEvent += ConsumePurchaseFailedEvent;
        OpenIABEventManager.restoreSucceededEvent += RestoreSucceededEvent;
        OpenIABEventManager.restoreFailedEvent += RestoreFailedEvent;
    }

    public static void ReceiveItemsInfo()
    {
        // With nothing registered there is nothing to query, so the call is ignored.
        if (receivedItems.Count <= 0)
        {
            return;
        }
        else
        {
            ReceiveItemsInfoInternal();
        }
    }

    public static void Buy(IAP.Item item)
    {
        // Ignored while another purchase is in flight or when the item has no ID.
        if (currentItem == null && item != null && !string.IsNullOrEmpty(item.ID))
        {
            if (!productsReceived)
            {
                CustomAlertDialog.Show("Error", "Prices have not yet been received. Check your Internet Connection.", null);
                return;
            }

            BuyInternal(item);
        }
    }

    public static void RestorePurchases()
    {
        RestorePurchasesInternal();
    }

    public static void AddSubscriber(ISubscriberDataOnly<IAP.EventData> subscriber)
    {
        events.Add(subscriber);
    }

    public static void AddSubscriber<E>(ISubscriber<IAP.EventData, E> subscriber, E eventID)
    {
        events.Add<E>(subscriber, eventID);
    }

    public static void RemoveSubscriber(object subscriber)
    {
        events.Remove(subscriber);
    }

    /// <summary>
    /// Items with an empty or already registered ID are ignored; new ones are also mapped to the
    /// Google store SKU of the same name.
    /// </summary>
    public static void RegisterItem(IAP.Item item)
    {
        if (item != null && !string.IsNullOrEmpty(item.ID) && !idToItem.ContainsKey(item.ID))
        {
            receivedItems.Add(item);
            idToItem.Add(item.ID, item);
            RegisterItemInternal(item);
        }
    }

    public static void UnregisterItem(IAP.Item item)
    {
        if (item != null && !string.IsNullOrEmpty(item.ID) && idToItem.ContainsKey(item.ID))
        {
            receivedItems.Remove(item);

            // Searches by value and stops right after Remove, since changing a Dictionary during
            // enumeration makes the enumerator throw.
            foreach (var pair in idToItem)
            {
                if (pair.Value.Equals(item))
                {
                    idToItem.Remove(pair.Key);
                    break;
                }
            }
        }
    }

    public static void PurchaseVerificationSuccessfully(string json)
    {
        IAP.PurchaseVerificationSuccessfullyInternal(json);
    }

    public static void PurchaseVerificationFailed(string json)
    {
        PurchaseVerificationFailedInternal(json);
    }

    public static void PauseOperation()
    {
        // Subscribers get Pause before paused is set; repeated calls send nothing.
        if (!paused)
        {
            IAP.SendEvent(IAP.Event.Pause);
            paused = true;
        }
    }

    public static void UnPauseOperation()
    {
        if (paused)
        {
            IAP.SendEvent(IAP.Event.UnPause);
            paused = false;
        }
    }

    /// <summary>
    /// With an ID that is not registered, no event is sent at all.
    /// </summary>
    private static void SendEvent(IAP.Event e, string item = null)
    {
        if (string.IsNullOrEmpty(item))
            events.Send(new EventData(e, null));
        else
        {
            Item iapitem = null;
            if (idToItem.TryGetValue(item, out iapitem))
                events.Send(new EventData(e, iapitem));
        }
    }

    static void ReceiveItemsInfoInternal()
    {
        // The first call only starts initialisation and returns; the query runs on a later call,
        // once BillingSupportedEvent has set readyToUse.
        if (!readyToUse)
        {
            Initialization();
            return;
        }

        string[] skus = new string[receivedItems.Count];

        for (int ia = 0, ib = skus.Length; ia < ib; ia++)
            skus[ia] = receivedItems[ia].ID;

        OpenIAB.queryInventory(skus);
    }

    static void BuyInternal(IAP.Item itemLocal)
    {
        // A coroutine defers the purchase until currentItem is null; if another operation has
        // paused IAP by then, the request is dropped without an event.
        PurchaseWorker waiter = new PurchaseWorker();
        Coroutiner.StartCoroutine(waiter.WaitForNullCurrentItem(itemLocal, (object userData) =>
        {
            if (!paused)
            {
                PauseOperation();
                Item item = userData as Item;
                // currentItem is set while the argument is evaluated, before the store call, and
                // the payload records whether the product is consumable.
                OpenIAB.purchaseProduct(currentItem = item.ID, !item.Consumable ? IAP.NON_CONSUMABLE : IAP.CONSUMABLE);
            }
        }));
    }

    static void RestorePurchasesInternal()
    {
        if (!readyToUse)
        {
            Initialization();
            return;
        }

        if (!paused)
        {
            PauseOperation();
            OpenIAB.restoreTransactions();
        }
    }

    static void RegisterItemInternal(IAP.Item item)
    {
        // The same ID serves as both the app SKU and the store SKU.
        OpenIAB.mapSku(item.ID, OpenIAB_Android.STORE_GOOGLE, item.ID);
    }

    static void PurchaseVerificationSuccessfullyInternal(string json)
    {
        // Waits for any purchase in flight, then marks this SKU as current. Non-consumables are
        // applied at once; others are consumed first and applied from
        // ConsumePurchaseSucceededEvent.
        Purchase purchase = new Purchase(json);

        PurchaseWorker waiter = new PurchaseWorker();
        Coroutiner.StartCoroutine(waiter.WaitForNullCurrentItem(purchase, (object userData) =>
        {
            Purchase item = userData as Purchase;
            currentItem = item.Sku;
            if (item.DeveloperPayload == IAP.NON_CONSUMABLE)
                ApplyPurchase(item);
            else
                OpenIAB.consumeProduct(item);
        }));
    }

    static void PurchaseVerificationFailedInternal(string json)
    {
        // Stores the token under the next blacklist index unless it is already listed, then
        // consumes the purchase. The blacklist check in ConsumePurchaseSucceededEvent then drops
        // the consume result. With a count of 2 for SKU gems, the token goes to blacklist_gems2
        // and the count becomes 3.
        Purchase purchase = new Purchase(json);
        string blacklist = IAP.BLACKLIST + purchase.Sku;
        int count = PlayerPrefs.GetInt(blacklist, 0);

        for (int ia = 0; ia < count; ia++)
        {
            if (PlayerPrefs.GetString(blacklist + ia, string.Empty) == purchase.Token)
                return;
        }

        PlayerPrefs.SetInt(blacklist, count + 1);
        PlayerPrefs.SetString(blacklist + count, purchase.Token);

        OpenIAB.consumeProduct(purchase);
    }

    #region OpenIAB Initialization and Event Handling
    /// <summary>
    /// Coroutine helper that checks once per frame until no purchase is in flight, then runs the
    /// callback with its user data.
    /// </summary>
    private class PurchaseWorker
    {
        public PurchaseWorker()
        {

        }

        public IEnumerator WaitForNullCurrentItem(object userData, System.Action<object> afterWaitDelegate)
        {
            while (IAP.currentItem != null)
                yield return null;

            if (afterWaitDelegate != null)
                afterWaitDelegate(userData);
        }
    }

    /// <summary>
    /// Starts the plugin for Google Play only, with inventory checks off and full verification;
    /// readiness arrives later through BillingSupportedEvent.
    /// </summary>
    static void Initialization()
    {
        Options options = new Options();
        // Timeouts are in milliseconds: 20 s for inventory checks and 10 s for store discovery.
        options.checkInventoryTimeoutMs = 20000;
        options.discoveryTimeoutMs = 10000;
        options.checkInventory = false;
        options.verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;
        options.prefferedStoreNames = new[] { OpenIAB_Android.STORE_GOOGLE };
        Dictionary<string, string> storeKeys = new Dictionary<string, string>();
        storeKeys.Add(OpenIAB_Android.STORE_GOOGLE, "YOUR_GOOGLE_PLAY_PUBLIC_KEY");
        options.storeKeys = storeKeys;
        OpenIAB.init(options);
    }

    static void BillingSupportedEvent()
    {
        if (!readyToUse)
            readyToUse = true;
    }

    static void BillingNotSupportedEvent(string error)
    {

    }

    static void QueryInventorySucceededEvent(Inventory inventory)
    {
        // Owned purchases are marked as restored and replayed through PurchaseSucceededEvent, and
        // then store data fills the registered items; an exception on one purchase is swallowed so
        // the rest still run.
        if (inventory != null)
        {
            foreach (Purchase purchase in inventory.GetAllPurchases())
                if (purchase != null)
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(purchase.Sku))
                        {
                            if (!restored.Contains(purchase.Sku))
                                restored.Add(purchase.Sku);

                            PurchaseSucceededEvent(purchase);
                        }
                    }
                    catch
                    {

                    }
                }

            foreach (var item in inventory.GetAllAvailableSkus())
                if (item != null)
                {
                    if (idToItem.ContainsKey(item.Sku))
                        idToItem[item.Sku].SetFields(item.Sku, item.Title, item.Description, item.Price, item.CurrencyCode, string.Empty);
                }

            // Set only when inventory arrived, while ProductListReceived is sent either way;
            // IsProductsReceived tells the two cases apart.
            productsReceived = true;
        }

        SendEvent(IAP.Event.ProductListReceived);
    }

    static void QueryInventoryFailedEvent(string error)
    {

    }

    /// <summary>
    /// Gives a printable form of a string: null becomes "null" and "" becomes "empty".
    /// </summary>
    static private string GetString(string str)
    {
        if (str == null)
            return "null";

        if (str.Length < 1)
            return "empty";

        return str;
    }

    /// <summary>
    /// Final step of a purchase: a non-consumable is recorded in PlayerPrefs under its ID with its
    /// formatted price, the matching event is sent, the pause ends, and currentItem is cleared if
    /// it holds this SKU.
    /// </summary>
    static void ApplyPurchase(Purchase purchase)
    {
        if (purchase != null)
        {
            IAP.Item observingItem = null;
            if (idToItem.TryGetValue(purchase.Sku, out observingItem))
                if (observingItem != null)
                    if (!observingItem.Consumable && !PlayerPrefs.HasKey(observingItem.ID))
                        PlayerPrefs.SetString(observingItem.ID, observingItem.FormattedPrice);

            if (restored.Contains(purchase.Sku))
            {
                restored.Remove(purchase.Sku);
                // A restore arriving with no purchase in flight claims currentItem, so that the
                // check at the end clears it again.
                if (string.IsNullOrEmpty(currentItem))
                    currentItem = purchase.Sku;

                SendEvent(IAP.Event.PurchaseRestored, purchase.Sku);
            }
            else
                SendEvent(IAP.Event.PurchaseSuccessful, purchase.Sku);
        }

        UnPauseOperation();

        if (currentItem == purchase.Sku)
            currentItem = null;
    }

    static void PurchaseSucceededEvent(Purchase purchase)
    {
        // Drops blacklisted tokens and frees currentItem. A non-consumable already recorded in
        // PlayerPrefs goes straight to the verified path; any other purchase waits for
        // PurchaseVerificationSuccessfully or PurchaseVerificationFailed.
        if (purchase != null)
        {
            string blacklist = IAP.BLACKLIST + purchase.Sku;
            int count = PlayerPrefs.GetInt(blacklist, 0);

            for (int ia = 0; ia < count; ia++)
            {
                if (PlayerPrefs.GetString(blacklist + ia, string.Empty) == purchase.Token)
                    return;
            }

            currentItem = null;

            IAP.Item observingItem = null;
            if (idToItem.TryGetValue(purchase.Sku, out observingItem))
                if (observingItem != null)
                    if (!observingItem.Consumable && PlayerPrefs.HasKey(observingItem.ID))
                    {
                        PurchaseVerificationSuccessfully(purchase.Serialize());
                        return;
                    }
        }
    }

    static void PurchaseFailedEvent(int errorCode, string errorMessage)
    {
        // Unpausing and the PurchaseFailed event wait until the user dismisses the dialog.
        CustomAlertDialog.Show("Purchase failed", errorMessage,
            (string button) =>
            {
                UnPauseOperation();

                if (!string.IsNullOrEmpty(currentItem))
                {
                    IAP.SendEvent(IAP.Event.PurchaseFailed, currentItem);
                    currentItem = null;
                }
            });

    }

    static void PurchaseCanceledEvent(int errorCode, string errorMessage)
    {
        // Ends the pause, reports the purchase in flight as canceled, then frees currentItem.
        UnPauseOperation();
        if (!string.IsNullOrEmpty(currentItem))
        {
            IAP.SendEvent(IAP.Event.PurchaseCanceled, currentItem);
            currentItem = null;
        }
    }

    static void ConsumePurchaseSucceededEvent(Purchase purchase)
    {
        // A token blacklisted by PurchaseVerificationFailed is consumed but never applied.
        if (purchase != null)
        {
            string blacklist = IAP.BLACKLIST + purchase.Sku;
            int count = PlayerPrefs.GetInt(blacklist, 0);

            for (int ia = 0; ia < count; ia++)
            {
                if (PlayerPrefs.GetString(blacklist + ia, string.Empty) == purchase.Token)
                    return;
            }

            ApplyPurchase(purchase);
        }
    }

    static void ConsumePurchaseFailedEvent(string error)
    {

    }

    static void TransactionRestoredEvent(string sku, string token)
    {
        // Reports a restored SKU; an empty SKU is ignored.
        if (!string.IsNullOrEmpty(sku))
            IAP.SendEvent(IAP.Event.PurchaseRestored, sku);
    }

    static void RestoreSucceededEvent()
    {
        // The pause ends before subscribers hear of the result, so a handler can start another
        // operation at once.
        UnPauseOperation();
        IAP.SendEvent(IAP.Event.RestoreSuccessful);
    }

    static void RestoreFailedEvent(string error)
    {
        UnPauseOperation();
        IAP.SendEvent(IAP.Event.RestoreFailed);
    }
    #endregion
}

/// <summary>
/// Sample subscriber: after a 20 s delay it registers the inspector items and requests their store
/// info; the events it receives are ignored.
/// </summary>
public class IAP_Test : MonoBehaviour, ISubscriberDataOnly<IAP.EventData>
{
    [SerializeField]
    private IAP.Item[] items;

    private void Awake()
    {
        IAP.AddSubscriber(this);
        StartCoroutine(WaitForRegister());
    }

    System.Collections.IEnumerator WaitForRegister()
    {
        yield return new WaitForSeconds(20f);

        foreach (var item in items)
            IAP.RegisterItem(item);

        IAP.ReceiveItemsInfo();
    }

    void ISubscriberDataOnly<IAP.EventData>.Event(IAP.EventData eventData)
    {
    }
}
