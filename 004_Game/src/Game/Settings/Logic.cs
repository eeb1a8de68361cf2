/*
 * Declares field and class marker attributes plus several settings data types: hero sets, bank
 * offers with their coin, diamond and slot packs, squad sizes and treasure chest parameters. The
 * fields are private and only read here, and initialisers supply defaults such as -1, empty
 * strings or Rarity.Common. Most array fields are returned as a new List on every read, so
 * mutating a result does not change the settings. Most of these types derive from Info<T> and use
 * its Id and AllInstances.
 */
using System;
using System.Linq;
using Game.Common;

namespace Game.Settings
{
	/// <summary>
	/// A field marker with no data.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class IgnoreAttribute : Attribute
	{
	}

	/// <summary>
	/// Records the element type for a collection field.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class GenericCollectionAttribute : Attribute
	{
		public GenericCollectionAttribute(Type elementType)
		{
			ElementType = elementType;
		}

		public Type ElementType { get; private set; }
	}

	/// <summary>
	/// Carries a replacement name string for a field.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class FieldNameAttribute : Attribute
	{
		public FieldNameAttribute(string fieldName)
		{
			FieldName = fieldName;
		}

		public string FieldName { get; private set; }
	}

	/// <summary>
	/// Applies to classes only and is not inherited by subclasses.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public class BaseInfoAttribute : Attribute { }


	public class SetOfHeroesSettings : Info<SetOfHeroesSettings>
	{
		private string nameLocKey = string.Empty;
		private int[] heroes;
		private string firstDescrLocKey = string.Empty;
		private string secondDescrLocKey = string.Empty;
		private string permanentDescrLocKey = "permanent bonus set info";
		private Effect effect;

		public string NameLocKey { get { return nameLocKey; } }
		/// <summary>
		/// Builds a new list on each call. Enumerable.ToList throws if heroes is null.
		/// </summary>
		public System.Collections.Generic.List<int> Heroes { get { return System.Linq.Enumerable.ToList(heroes); } }
		public string FirstDescrLocKey { get { return firstDescrLocKey; } }
		public string SecondDescrLocKey { get { return secondDescrLocKey; } }
		public string PermanentDescrLocKey { get { return permanentDescrLocKey; } }
		public Effect Effect { get { return effect; } }

		public static System.Collections.Generic.IEnumerable<SetOfHeroesSettings> AllSets()
		{
			// Keeps sets where exactly four hero ids are positive and resolve through
			// HeroSettings.GetInstance. For example, [3, 7, 0, 12] counts 3 and is excluded. The
			// filter runs lazily, each time the result is enumerated.
			return System.Linq.Enumerable.Where(AllInstances, a => System.Linq.Enumerable.Count(a.Heroes, id => id > 0 && HeroSettings.GetInstance(id) != null) == 4);
		}

		public override string ToString()
		{
			return string.Format(
				@"[nameLocKey]: {0}, [heroes]: {1}, [firstDescrLocKey]: {2},
				[secondDescrLocKey]: {3}, [effectType]: {4}, [effectFormatting]: {5}, [effectImageFileName]: {6}",
				nameLocKey,
				ListToString(heroes),
				firstDescrLocKey,
				secondDescrLocKey,
				effect.EffectType,
				effect.Formatting,
				effect.ImageFileName);
		}

		private string ListToString<T>(System.Collections.Generic.IEnumerable<T> list)
		{
			// Joins the items with ", ". For example, [1, 2, 3] gives "1, 2, 3". The first element
			// is detected by the accumulator still being empty.
			return list.Aggregate(string.Empty, (a, b) => a += (a == string.Empty ? string.Empty : ", ") + b);
		}
	}

	public class BankItemSettings : Info<BankItemSettings>
	{
		private bool isBestDeal;
		private bool isPeriodic;
		private bool isEvent;
		private bool isActual;
		private bool isConsumable;
		private int priority = -1;
		private int bigPackCost = -1;
		private string descrLocKey = string.Empty;
		private string dealExpirationUTCTime = string.Empty;
		private string dealStartUTCTime = string.Empty;
		private string productId = string.Empty;
		private ItemAppearance appearance;
		private int[] heroes;
		private int[] items;
		private CoinPack[] coinPacks;
		private DiamondPack[] diamondPacks;
		private SlotPack[] slotPacks;
		private string[] boosters;
		private string[] premiums;
		private bool isCoinsReplacingDescr;
		private bool isDiamondsReplacingDescr;
		private BankItemType[] itemsPriority;
		private int dealReplacerId = -1;
		private BankCurrencyType currencyType;
		private int limit = -1;
		private BankTabType tabType;

		private string bigPackName = string.Empty;


		public string ProductId { get { return productId; } }
		public bool IsEvent { get { return isEvent; } }
		public int Priority { get { return priority; } }
		public int BigPackCost { get { return bigPackCost; } }
		public ItemAppearance Appearance { get { return appearance; } }
		public bool IsBestDeal { get { return isBestDeal; } }
		public bool IsPeriodic { get { return isPeriodic; } }
		public bool IsActual { get { return isActual; } }
		public string DescrLocKey { get { return descrLocKey; } }
		/// <summary>
		/// Parses on every read using the current culture. The empty default makes DateTime.Parse
		/// throw. ToUniversalTime treats an unspecified kind as local time.
		/// </summary>
		public System.DateTime DealExpirationUTCTime { get { return System.DateTime.Parse(dealExpirationUTCTime).ToUniversalTime(); } }
		/// <summary>
		/// An empty start time falls back to default(DateTime) formatted and re-parsed, which is
		/// the earliest possible date.
		/// </summary>
		public System.DateTime DealStartUTCTime { get { return System.DateTime.Parse(dealStartUTCTime != string.Empty ? dealStartUTCTime : (new System.DateTime().ToString())).ToUniversalTime(); } }
		public bool DealPeriodicAndTimeIsUp
		{ 
			get 
			{
				var now = GameCore.CurrentTimeUtc;
				// True only when the deal is periodic, now is not past the expiration, and now is
				// not after the start. For example, with start 12:00, end 18:00 and now 10:00, the
				// result is true; at 13:00, now minus start is positive, so it is false. With an
				// empty start, the result is always false.
				return isPeriodic && (DealExpirationUTCTime - now).TotalSeconds >= 0 && (now - DealStartUTCTime).TotalSeconds <= 0;
			}
		}

		public System.Collections.Generic.List<int> Heroes { get { return System.Linq.Enumerable.ToList(heroes); } }

		public System.Collections.Generic.List<int> HeroesConverted
		{
			get
			{
				// Each id is mapped through the player's current progress, so the result depends
				// on when it is read.
				return System.Linq.Enumerable.Select(heroes, h => Local.PlayerProgress.Instance.GetCurrentRarityHeroId(h)).ToList();
			}
		}

		public System.Collections.Generic.List<int> Items { get { return System.Linq.Enumerable.ToList(items); } }
		public System.Collections.Generic.List<CoinPack> CoinPacks { get { return System.Linq.Enumerable.ToList(coinPacks); } }
		public System.Collections.Generic.List<DiamondPack> DiamondPacks { get { return System.Linq.Enumerable.ToList(diamondPacks); } }
		/// <summary>
		/// The only collection property that returns null for a null field. The others throw.
		/// </summary>
		public System.Collections.Generic.List<SlotPack> SlotPacks { get { return slotPacks != null ? System.Linq.Enumerable.ToList(slotPacks) : null; } }
		public System.Collections.Generic.List<string> Boosters { get { return System.Linq.Enumerable.ToList(boosters); } }
		public System.Collections.Generic.List<string> Premiums { get { return System.Linq.Enumerable.ToList(premiums); } }
		public System.Collections.Generic.List<BankItemType> ItemsPriority { get { return System.Linq.Enumerable.ToList(itemsPriority); } }

		public bool IsCoinsReplacingDescr { get { return isCoinsReplacingDescr; } }
		public bool IsDiamondsReplacingDescr { get { return isDiamondsReplacingDescr; } }
		public int DealReplacerId { get { return dealReplacerId; } }
		public bool IsConsumable { get { return isConsumable; } }

		public int Limit { get { return limit; } }
		/// <summary>
		/// Both the default -1 and 0 give false.
		/// </summary>
		public bool IsUniqueHeroItem { get { return limit > 0; } }
		public BankCurrencyType CurrencyType { get { return currencyType; } }
		public BankTabType TabType { get { return tabType; } }
		public string BigPackName { get { return bigPackName; } }


		/// <summary>
		/// Also parses DealStartUTCTime. The [isShowing] label prints isActual.
		/// </summary>
		public override string ToString()
		{
			return string.Format(
				@"[id]: {0}, [priority]: {1}, [appearance]: {2},
				[isBestDeal]: {3}, [isPeriodic]: {4}, [descrLocKey]: {5}, [dealFinish]: {6}, 
				[heroes]: {7}, [items]: {8}, [coinPacks]: {9},[diamondPacks]: {10},[slotPacks]:{11} ,[boosters]: {12}, [premiums]: {13},
				[isCoinsReplacingDescr]: {14}, [isDiamondsReplacingDescr]: {15}, [isShowing]: {16}, [itemsPriority]: {17}
				[dealReplacerId]: {18}, [isConsumable]: {19}, [currencyType]: {20}, [bigPackCost]:{21}, [bigPackName]:{22}, [tabType]:{23},[dealStartUTCTime]:{24} }}",


				Id, priority, appearance,
				IsBestDeal, IsPeriodic, descrLocKey, dealExpirationUTCTime,
				 ListToString(Heroes), ListToString(Items), ListToString(CoinPacks), ListToString(DiamondPacks), ListToString(SlotPacks ?? new System.Collections.Generic.List<SlotPack>()), ListToString(Boosters), ListToString(Premiums),
				isCoinsReplacingDescr, isDiamondsReplacingDescr, isActual, ListToString(ItemsPriority),
				dealReplacerId, isConsumable, currencyType, bigPackCost, bigPackName, tabType, DealStartUTCTime);
		}

		private string ListToString<T>(System.Collections.Generic.List<T> list)
		{
			return System.Linq.Enumerable.Aggregate(list, string.Empty, (a, b) => a += (a == string.Empty ? string.Empty : ", ") + b);
		}
	}

	/// <summary>
	/// Display data for a slot pack, with defaults for rarity and name.
	/// </summary>
	public class SlotPack
	{
		private Rarity rarity = Rarity.Common;
		private string imageFileName = string.Empty;
		private double falsePackCost;
		private string packName = "KK";

		public Rarity Rarity { get { return rarity; } }
		public string ImageFileName { get { return imageFileName; } }
		public double FalsePackCost { get { return falsePackCost; } }
		public string PackName { get { return packName; } }

		public override string ToString()
		{
			return string.Format("[rarity]: {0}, [imageFileName]: {1}, , [falsePackCost]: {2}, [packName]: {3}",
				rarity, imageFileName, falsePackCost, packName);
		}
	}

	/// <summary>
	/// Display and price data for a coin pack.
	/// </summary>
	public class CoinPack
	{
		private int defaultAmount;
		private int currentAmount;
		private Rarity rarity = Rarity.Common;
		private string imageFileName = string.Empty;
		private int packCost;
		private string packName = "WHOOP";

		public int DefaultAmount { get { return defaultAmount; } }
		public int CurrentAmount { get { return currentAmount; } }
		public Rarity Rarity { get { return rarity; } }
		public string ImageFileName { get { return imageFileName; } }
		public int PackCost { get { return packCost; } }
		public string PackName { get { return packName; } }


		public override string ToString()
		{
			return string.Format("[defaultAmount]: {0}, [currentAmount]: {1}, [rarity]: {2}, [imageFileName]: {3}, , [packCost]: {4}, [packName]: {5}",
				defaultAmount, currentAmount, rarity, imageFileName, packCost, packName);
		}
	}

	/// <summary>
	/// Display data for a diamond pack. Unlike CoinPack, it has no cost field.
	/// </summary>
	public class DiamondPack
	{
		private int defaultAmount;
		private int currentAmount;
		private Rarity rarity = Rarity.Common;
		private string imageFileName = string.Empty;
		private string packName = "WHOOPDO";
		public int DefaultAmount { get { return defaultAmount; } }
		public int CurrentAmount { get { return currentAmount; } }
		public Rarity Rarity { get { return rarity; } }
		public string ImageFileName { get { return imageFileName; } }
		public string PackName { get { return packName; } }

		public override string ToString()
		{
			return string.Format("[defaultAmount]: {0}, [currentAmount]: {1}, [rarity]: {2}, [imageFileName]: {3},  [packName]: {4}",
				defaultAmount, currentAmount, rarity, imageFileName, packName);
		}
	}
	/// <summary>
	/// Squad size limits plus per-slot cost and SKU lookup, indexed by slot number.
	/// </summary>
	public sealed class SquadSettings : SingletonBehaviour<SquadSettings>
	{
		private int baseSquadSize = 1;
		private int maxSquadSize = 4;
		private int[] slotCost;
		private string[] slotSku;

		public int BaseSquadSize { get { return baseSquadSize; } }
		public int MaxSquadSize { get { return maxSquadSize; } }

		[Obsolete("GetSlotCost is deprecated, please use GetSlotSku instead.")]
		public int GetSlotCost(int slot)
		{
			// Returns 0 when the array is null or the slot is out of range.
			return slotCost == null || slot < 0 || slot >= slotCost.Length ? 0 : slotCost[slot];
		}

		public string GetSlotSku(int slot)
		{
			// Returns an empty string when the array is null or the slot is out of range.
			return slotSku == null || slot < 0 || slot >= slotSku.Length ? string.Empty : slotSku[slot];
		}
	}

	/// <summary>
	/// Opening time, prices and message strings for a chest of a given rarity.
	/// </summary>
	public sealed class TreasureChestSettings : Info<TreasureChestSettings>
	{
		private Rarity rarity = Rarity.Common;
		private int openingTimeMinutes;
		private int fastOpeningPrice;
		private int extraOpeningPrice;

		private string notificationMessage = string.Empty;
		private string getMessage = string.Empty;
		private string openMessage = string.Empty;
		private string fastOpenMessage = string.Empty;
		private string extraOpenMessage = string.Empty;
		private string deferredExtraOpenMessage = string.Empty;

		public Rarity Rarity { get { return rarity; } }
		public int OpeningTimeMinutes { get { return openingTimeMinutes; } }
		public int FastOpeningPrice { get { return fastOpeningPrice; } }
		public int ExtraOpeningPrice { get { return extraOpeningPrice; } }

		public string NotificationMessage { get { return notificationMessage; } }
		public string GetMessage { get { return getMessage; } }
		public string OpenMessage { get { return openMessage; } }
		public string FastOpenMessage { get { return fastOpenMessage; } }
		public string ExtraOpenMessage { get { return extraOpenMessage; } }
		public string DeferredExtraOpenMessage { get { return deferredExtraOpenMessage; } }
	}
}
