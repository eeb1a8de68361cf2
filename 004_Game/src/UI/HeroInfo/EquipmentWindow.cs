/*
 * Lists the player's inventory items that match one item type and share a class with the hero,
 * sorts them, and creates one slot view per item inside a vertical layout. Build must run first:
 * it stores the hero and the target slot index, which AddOrRemoveItem later uses to move an item
 * from its current owner into that slot. AddOrRemoveItem then raises EquipmentChanged and reports
 * the change to analytics. Instance is set on awake and cleared on destroy only if it still points
 * at this window. On start, a coroutine holds the scroll view at the top for a short time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Game.Settings;
using Localization;
using UI.Inventory;


namespace UI.HeroInfo
{
	public class EquipmentWindow : SimpleWindow
	{
		/// <summary>
		/// Set in DoAwake, so the most recently awakened window replaces any earlier one.
		/// </summary>
		public static EquipmentWindow Instance { get; private set; }


		private Local.HeroProgress hero;

		/// <summary>
		/// The hero's equipment slot that AddOrRemoveItem fills; it is set by Build.
		/// </summary>
		private int slotIndex;

		/// <summary>
		/// Recreated on each Build; Add throws if the same item reference is listed twice.
		/// </summary>
		private Dictionary<Local.ItemProgress, EquipmentWindowSlot> slotGuisByItems;


		[SerializeField]
		private EquipmentWindowSlot slotPrefab;

		[SerializeField]
		private EquipmentWindowSlot slotEquippedPrefab;


		[SerializeField]
		private Text titleText;

		[SerializeField]
		private ScrollRect scrollRect;

		[SerializeField]
		private RectTransform slots;

		[NonSerialized]
		private RectTransform[] slotsTransforms;


		[SerializeField]
		private GameObject noAvailableEquipment;

		[SerializeField]
		private GameObject scrollBar;


		/// <summary>
		/// Captures an item and its owner when it is constructed; IsOwnerInSquad is computed once
		/// and does not follow later squad changes.
		/// </summary>
		public class ItemSlotInfo
		{
			public ItemSlotInfo(Local.ItemProgress item, Local.HeroProgress owner)
			{
				Item = item;
				Owner = owner;
				IsOwnerInSquad = Local.PlayerProgress.Instance.Squad.IsHeroInParty(owner);
			}

			public Local.ItemProgress Item
			{
				get;
				private set;
			}

			public Local.HeroProgress Owner
			{
				get;
				private set;
			}

			/// <summary>
			/// Not used if the Owner is null.
			/// </summary>
			public bool IsOwnerInSquad
			{
				get;
				private set;
			}

			public bool IsEquipped
			{
				get
				{
					return Owner != null;
				}
			}
		}


		public EquipmentWindowSlot FirstSlotElementUI
		{
			get
			{
				// Null before Build, or when Build returned early before creating any slot views.
				if (slotGuisByItems == null || slotGuisByItems.Count < 1)
				{
					return null;
				}
				return new List<EquipmentWindowSlot>(slotGuisByItems.Values)[0];
			}
		}


		/// <summary>
		/// Starts with an empty handler, so it can be invoked without a null check.
		/// </summary>
		public event UnityEngine.Events.UnityAction EquipmentChanged = () => { };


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

			Instance = this;
		}

		protected void Start()
		{
			StartCoroutine(FixScrollVelocityOnShow());
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Clears the static reference only if no newer window has replaced it.
			if (Instance == this)
			{
				Instance = null;
			}
		}


		public void Build(Local.HeroProgress hero, ItemSettings.ItemType type, int slotIndex)
		{
			// With a null hero, Build logs an error and leaves all previous state as it was.
			if (hero == null)
			{
				Debug.LogError("Build failed : Argument 'hero' is null");
				return;
			}

			this.hero = hero;
			this.slotIndex = slotIndex;

			//header
			switch (type)
			{
				case ItemSettings.ItemType.Armor:
					Localizer.LocalizeAndShow(titleText, "armor");
					break;

				case ItemSettings.ItemType.Special:
					Localizer.LocalizeAndShow(titleText, "special");
					break;

				case ItemSettings.ItemType.Weapon:
					Localizer.LocalizeAndShow(titleText, "weapon");
					break;

				default:
					titleText.text = type.ToString();
					break;
			}

			// Reset before filtering, so every early return below leaves it empty.
			slotGuisByItems = new Dictionary<Local.ItemProgress, EquipmentWindowSlot>();

			//slots
			Local.InventorySlot[] slots = Local.PlayerProgress.Instance.Inventory.Slots;
			HashSet<long> unlockedItemIds = Local.PlayerProgress.Instance.Inventory.UnlockedItemIds;
			var availableItems = new List<ItemSlotInfo>(100);
			for (int i = 0, count = slots.Length; i < count; ++i)
			{
				Local.ItemProgress item = slots[i].Item;

				if (item == null)
				{
					continue;
				}
				if (item.Settings.Type != type)
				{
					continue;
				}
				// The item and hero class values are combined with a bitwise AND, so the item is
				// listed if the hero has at least one of the item's class flags.
				if ((item.Settings.Class & hero.Settings.Class) == Match3.Common.HeroClass.None)
				{
					//this item can't be used this the hero
					continue;
				}

				availableItems.Add(new ItemSlotInfo(item, Local.PlayerProgress.Instance.GetItemOwner(item)));
			}

			// With nothing to show or a missing prefab, only the scrollbar is hidden; the
			// no-equipment object stays visible.
			if (availableItems.Count < 1 || slotPrefab == null || slotEquippedPrefab == null)
			{
				if (scrollBar != null)
				{
					scrollBar.gameObject.SetActive(false);
				}
				return;
			}

			// Destroy No Available Equipment TextObject
			if (noAvailableEquipment != null)
			{
				Destroy(noAvailableEquipment);
			}

			// Change slots size
			var slotsLayouter = this.slots.GetComponent<VerticalLayoutGroup>();
			if (slotsLayouter == null)
			{
				return;
			}
			// Height is computed from padding plus spacing for at least 5 rows; for example,
			// padding of 10 and 10, spacing of 120 and 3 items gives 20 + 120 * (5 - 1) = 500.
			float contentHeight = slotsLayouter.padding.top + slotsLayouter.padding.bottom
				+ slotsLayouter.spacing * (Mathf.Max(5, availableItems.Count) - 1);
			this.slots.sizeDelta = new Vector2(this.slots.sizeDelta.x, contentHeight);

			// Update collider
			BoxCollider2D collider = this.slots.GetComponent<BoxCollider2D>();
			if (collider != null)
			{
				// The collider matches the content size and is shifted up by half its height.
				collider.size = this.slots.sizeDelta;
				collider.offset = new Vector2(0f, (this.slots.sizeDelta.y * 0.5f));
			}

			//sort
			availableItems.Sort((item1, item2) => {
				Local.ItemProgress iitem1 = item1.Item;
				Local.ItemProgress iitem2 = item2.Item;

				//by lock
				bool locked1 = !unlockedItemIds.Contains(iitem1.Id) || hero.CurrentLevel < iitem1.Settings.MinLvl;
				bool locked2 = !unlockedItemIds.Contains(iitem2.Id) || hero.CurrentLevel < iitem2.Settings.MinLvl;
				if (locked1 != locked2)
				{
					return locked1.CompareTo(locked2);
				}

				//by owner
				bool isOwner1 = item1.Owner == hero;
				bool isOwner2 = item2.Owner == hero;
				if (isOwner1 != isOwner2)
				{
					return -isOwner1.CompareTo(isOwner2);
				}

				//by owner != null
				if (item1.Owner != item2.Owner)
				{
					if ((item1.Owner == null) || (item2.Owner == null))
					{
						return item1.Owner == null ? 1 : -1;
					}
				}

				//by squad heroes
				if (item1.IsOwnerInSquad != item2.IsOwnerInSquad)
				{
					return item1.IsOwnerInSquad.CompareTo(item2.IsOwnerInSquad);
				}

				//by rarity
				if (iitem1.Settings.Rarity != iitem2.Settings.Rarity)
				{
					return -iitem1.Settings.Rarity.CompareTo(iitem2.Settings.Rarity);
				}

				//by value
				if (iitem1.CurrentValue != iitem2.CurrentValue)
				{
					return -iitem1.CurrentValue.CompareTo(iitem2.CurrentValue);
				}

				//by id
				return -iitem1.Settings.Id.CompareTo(iitem2.Settings.Id);
			});
			foreach (ItemSlotInfo item in availableItems)
			{
				EquipmentWindowSlot slotGui = Instantiate(item.IsEquipped ? slotEquippedPrefab : slotPrefab);

				// Passing false keeps the prefab's local layout values instead of its world
				// position.
				slotGui.transform.SetParent(this.slots, false);
				slotGui.transform.localScale = Vector3.one;
				slotGui.name = !string.IsNullOrEmpty(item.Item.Settings.ItemName) ? item.Item.Settings.ItemName : "Unknown item";

				slotGuisByItems.Add(item.Item, slotGui);
				// The level lock and the unlock-page lock are passed separately, so the slot can
				// show which one applies.
				slotGui.Build(this, item, hero.CurrentLevel < item.Item.Settings.MinLvl, !unlockedItemIds.Contains(item.Item.Id));
			}
		}

		public void OpenEquipmentItemWindow(Local.ItemProgress item, bool isLocked)
		{
			var window = Instantiate<EquipmentItemWindow>(WindowPrefabs.Instance.equipmentItemWindowPrefab);
			if (window == null)
			{
				Debug.LogWarning("OpenEquipmentItemWindow failed : Instantiate(equipmentItemWindowPrefab) returned null");
				return;
			}

			window.Build(item, isLocked);
		}

		/// <summary>
		/// First pops the item from whichever hero holds it, which may be this hero in another
		/// slot, then puts it into slotIndex.
		/// </summary>
		public void AddOrRemoveItem(ItemSlotInfo item)
		{
			int itemIndex = -1;

			// Pop item
			if (item.Owner != null)
			{
				itemIndex = item.Owner.GetItemIndex(item.Item);
				if (itemIndex > -1)
				{
					item.Owner.PopItem(itemIndex);
				}
			}

			// In this case the item has just been popped and is not put back.
			if (item.Owner == hero && itemIndex == slotIndex)
			{
				//result will be the same - skip useless saving
			}
			else
			{
				// Put item
				hero.PutItem(slotIndex, item.Item);
			}
			EquipmentChanged();

			// Send Analytics
			GameAnalyticsTracker.HeroItemSlot itemSlot = GameAnalyticsTracker.HeroItemSlot.Armor;
			switch (item.Item.Settings.Type)
			{
			case ItemSettings.ItemType.Weapon:
				itemSlot = GameAnalyticsTracker.HeroItemSlot.Weapon;
				break;
			case ItemSettings.ItemType.Armor:
				itemSlot = GameAnalyticsTracker.HeroItemSlot.Armor;
				break;
			case ItemSettings.ItemType.Special:
				itemSlot = GameAnalyticsTracker.HeroItemSlot.Special;
				break;
			}
			GameAnalyticsTracker.ChangeHeroItem(hero.Settings.Id, itemSlot);
		}


		/// <summary>
		/// For about 0.8 seconds of frame time, inertia is turned off and the view is pinned to the
		/// top with zero velocity on every frame; then the saved inertia setting is restored.
		/// </summary>
		private IEnumerator FixScrollVelocityOnShow()
		{
			if (scrollRect == null)
			{
				yield break;
			}
			bool inertia = scrollRect.inertia;
			scrollRect.inertia = false;
			float time = 0.8f;
			while (time > 0)
			{
				scrollRect.velocity = Vector2.zero;
				scrollRect.verticalNormalizedPosition = 1;
				time -= Time.deltaTime;
				yield return null;
			}
			scrollRect.inertia = inertia;
			yield break;
		}
	}
}
