/*
 * Holds the settings of one bank offer: its product id, display flags, contents (heroes, items,
 * coin packs, boosters, premiums) and deal timing. Consumption is kept in PlayerPrefs under a key
 * built from the product id, so Consume writes a flag that IsConsumed reads back later, even
 * across sessions. The expiration time is stored as a string and parsed on demand, and
 * DealPeriodicAndTimeIsUp builds on it. The list properties copy the backing arrays, and ToString
 * joins them into one text for logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Base
{
    public class BankItemSettings : Info<BankItemSettings>
    {
        #region PRIVATE FIELDS
        /// <summary>
        /// Prefix of the PlayerPrefs key; offers with the same productId share one consumed flag.
        /// </summary>
        private const string PLAYER_PREFS_PREFIX = "Base.BankItemSettings.Consumed_";

        private string productId = string.Empty;
        private int priority = -1;
        private ItemAppearance appearance;
        private bool isBestDeal;
        private bool isPeriodic;
        private bool isEvent;

        private string descrLocKey = string.Empty;
        private string dealExpirationUTCTime = string.Empty;
        private int[] heroes;
        private int[] items;
        private CoinPack[] coinPacks;
        private string[] boosters;
        private string[] premiums;
        private bool isCoinsReplacingDescr;
        private bool isActual;
        private BankItemType[] itemsPriority;
        private int dealReplacerId = -1;
        private bool isConsumable;
        #endregion

        #region PUBLIC PROPERTIES
        private string PlayerPrefsKey => PLAYER_PREFS_PREFIX + productId;

        public string ProductId => productId;

        public bool IsEvent => isEvent;

        public int Priority => priority;

        public ItemAppearance Appearance => appearance;

        public bool IsBestDeal => isBestDeal;

        public bool IsPeriodic => isPeriodic;

        public bool IsActual => isActual;

        public string DescrLocKey => descrLocKey;

        /// <summary>
        /// Parsed again on each access with DateTime.Parse, so a stored value that cannot be parsed
        /// throws here and in DealPeriodicAndTimeIsUp.
        /// </summary>
        public DateTime DealExpirationUTCTime => DateTime.Parse(dealExpirationUTCTime);

        /// <summary>
        /// Non-periodic deals never expire here; a periodic deal counts as over once the expiration
        /// is at or before the current UTC time.
        /// </summary>
        public bool DealPeriodicAndTimeIsUp => isPeriodic && (DealExpirationUTCTime - DateTime.UtcNow).TotalSeconds <= 0;

        /// <summary>
        /// Each access builds a new list, so changes to it do not reach the stored array; a null
        /// array makes ToList throw.
        /// </summary>
        public List<int> Heroes => heroes.ToList();

        public List<int> Items => items.ToList();

        public List<CoinPack> CoinPacks => coinPacks.ToList();

        public List<string> Boosters => boosters.ToList();

        public List<string> Premiums => premiums.ToList();

        public List<BankItemType> ItemsPriority => itemsPriority.ToList();

        public bool IsCoinsReplacingDescr => isCoinsReplacingDescr;

        public int DealReplacerId => dealReplacerId;

        public bool IsConsumable => isConsumable;
        #endregion

        #region PUBLIC METHODS
        public void Consume()
        {
            PlayerPrefs.SetInt(PlayerPrefsKey, 1);
            // Saves right away so the consumed flag is written to storage, not only held in
            // memory.
            PlayerPrefs.Save();
        }

        public bool IsConsumed()
        {
            // The default of -1 makes a key that was never written read as not consumed.
            return PlayerPrefs.GetInt(PlayerPrefsKey, -1) > 0;
        }

        public override string ToString()
        {
            return $@"[id]: {Id}, [priority]: {priority}, [appearance]: {appearance},
				[isBestDeal]: {IsBestDeal}, [isPeriodic]: {IsPeriodic}, [descrLocKey]: {descrLocKey}, [dealFinish]: {dealExpirationUTCTime}, 
				[heroes]: {ListToString(Heroes)}, [items]: {ListToString(Items)}, [coinPacks]: {ListToString(CoinPacks)}, [boosters]: {ListToString(Boosters)}, [premiums]: {ListToString(Premiums)},
				[isCoinsReplacingDescr]: {isCoinsReplacingDescr}, [isShowing]: {isActual}, [itemsPriority]: {ListToString(ItemsPriority)}
				[dealReplacerId]: {dealReplacerId}, [isConsumable]: {isConsumable}";
        }
        #endregion

        #region PRIVATE METHODS
        private string ListToString<T>(List<T> list)
        {
            // Adds ", " before each element once the text is not empty; for example, [1, 2, 3]
            // yields "1", then "1, 2", then "1, 2, 3".
            return list.Aggregate(string.Empty, (a, b) => a += ((a != string.Empty) ? ", " : string.Empty) + b.ToString());
        }
        #endregion
    }
}
