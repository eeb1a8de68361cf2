/*
 * Models the player's inventory as pages of fixed-size slots, added in screens of PagesOnScreen
 * pages. Pages start locked and are opened by UnlockPages. Items are kept packed toward the front:
 * Add fills the first empty slot across all pages, and Remove clears a slot and pulls later items
 * back through the following pages. An extra screen of locked pages is appended when an item lands
 * near the end of the page list, or when unlocking reaches the last screen. InventoryPage owns the
 * slots and the locked flag, and InventorySlot holds a single item reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Settings;
using Game.Common;


namespace Local
{
	public sealed class InventoryProgress : IBaseOwner
	{
		[Ignore] private InventorySettings baseInventory;
		private InventoryPage[] pages;
		
		object IBaseOwner.BaseObject
		{
			get { return this.BaseInventory; }
		}

		public InventoryProgress()
		{
			this.baseInventory = SingletonBehaviour<InventorySettings>.Instance;
			this.pages = new InventoryPage[0];
			this.AddPages (this.baseInventory.PagesOnScreen);
			this.Add (null);
		}
		
		/// <summary>
		/// Slots with no item are skipped. The rest are added in order, which packs them from the
		/// first slot.
		/// </summary>
		public InventoryProgress (InventorySlot[] slots) : this ()
		{
			if (slots != null)
				foreach (var slot in slots)
				{
					if (slot.Item != null)
						this.Add (slot.Item);
				}
		}
		
		public InventorySettings BaseInventory
		{
			get
			{
				return this.baseInventory;
			}
		}
		
		public int PagesCount
		{
			get
			{
				return this.pages == null ? 0 : this.pages.Length;
			}
		}
		
		public int SlotsCount
		{
			get
			{
				return this.PagesCount * this.baseInventory.SlotsPerPage;
			}
		}
		
		public int EmptySlotsCount
		{
			get
			{
				// Counts empty slots on every page, locked ones included.
				return this.pages == null ? 0 : this.Slots.Count (slot => slot.Item == null);
			}
		}
		
		public int FirstLockedPageIndex
		{
			get
			{
				for (int i = 0, count = this.pages.Length; i < count; i++)
				{
					if (this.pages [i].Locked)
						return i;
				}
				return -1;
			}
		}
		
		public InventoryPage[] Pages
		{
			get
			{
				return this.pages;
			}
		}
		
		public InventorySlot[] Slots
		{
			get
			{
				var buf = new List<InventorySlot> ();
				if (this.pages != null)
					foreach (var page in this.pages)
						buf.AddRange (page.Slots);
				return buf.ToArray ();
			}
		}
		
		public HashSet<long> UnlockedItemIds
		{
			get
			{
				var resList = new HashSet<long> ();
				foreach (var slot in this.UnlockedSlots)
				{
					if (slot == null || slot.Item == null)
						continue;
					resList.Add (slot.Item.Id);
				}
				
				return resList;
			}
		}
		
		public InventorySlot[] UnlockedSlots
		{
			get
			{
				var buf = new List<InventorySlot> ();
				if (this.pages != null)
					foreach (var page in this.pages)
						if (!page.Locked)
							buf.AddRange (page.Slots);
				return buf.ToArray ();
			}
		}
		
		/// <summary>
		/// Unlocks up to count locked pages, first to last. Unlocking the first page of the last
		/// screen appends a new locked screen. For example, with PagesOnScreen 2, 2 locked pages
		/// and count 1, page 0 is unlocked and the page count grows to 4. Any count left after the
		/// scan appends screens and unlocks their pages.
		/// </summary>
		public void UnlockPages (int count)
		{
			if (this.pages == null || count < 1)
				return;
			for (int i = 0, lenght = this.pages.Length; i < lenght && count > 0; i++)
			{
				if (this.pages [i].Locked)
				{
					this.pages [i].Unlock ();
					if ((i + this.baseInventory.PagesOnScreen) >= lenght && i % this.baseInventory.PagesOnScreen == 0)
						lenght = this.AddLockedScreen ();
					--count;
				}
			}
			while (count > 0)
			{
				var length = this.pages.Length;
				var newLength = this.AddLockedScreen ();
				for (int i = length; i < newLength && count > 0; i++)
				{
					this.pages [i].Unlock ();
					--count;
				}
			}

			GameAnalyticsTracker.OpenInventorySlots ();
		}
		
		/// <summary>
		/// Stops at the first slot already holding this same object, or at the first empty slot.
		/// Locked state is not checked, so an item can land on a locked page. A new screen is added
		/// when the item lands within the last PagesOnScreen − 1 pages. For example, with
		/// PagesOnScreen 2 and 4 pages, only page 3 triggers it, and the page count becomes 6.
		/// </summary>
		public void Add (ItemProgress item)
		{
			if (pages == null)
				return;
			for (int i = 0; i < this.PagesCount; i++)
			{
				for (int j = 0; j < this.pages [i].SlotsCount; j++)
				{
					InventorySlot slot = pages [i].Slots [j];
					if (slot.Item == item)
						return;
					if (slot.Item == null)
					{
						slot.Item = item;
						this.UnlockActivities (item);
						var resize = i + this.baseInventory.PagesOnScreen > this.PagesCount;
						if (resize)
							this.AddPages (this.baseInventory.PagesOnScreen);
						return;
					}
				}
			}
		}
		
		/// <summary>
		/// Linear search by Id over every slot, locked pages included. It returns null when nothing
		/// matches.
		/// </summary>
		public ItemProgress GetItemById (long id)
		{
			foreach (var slot in this.Slots)
			{
				if (slot != null && slot.Item != null && slot.Item.Id == id)
					return slot.Item;
			}
			return null;
		}
		
		/// <summary>
		/// A non-null item turns on the Inventory and HeroesCollection flags in the player's info.
		/// </summary>
		private void UnlockActivities (ItemProgress item)
		{
			if (item == null)
				return;
			if (!PlayerProgress.Instance.Info.Inventory)
				PlayerProgress.Instance.Info.Inventory = true;
			if (!PlayerProgress.Instance.Info.HeroesCollection)
				PlayerProgress.Instance.Info.HeroesCollection = true;
		}
		
		private void AddPages (int count)
		{
			Array.Resize (ref this.pages, this.pages.Length + count);
			for (int i = this.pages.Length - count; i < this.pages.Length; i++)
				this.pages [i] = new InventoryPage (this.baseInventory.SlotsPerPage);
		}
		
		/// <summary>
		/// Looks for the item by reference. Items are packed, so an empty slot reached before the
		/// item means it is not present, and the method returns false. Once the item's slot is
		/// cleared, its page is compacted. Each later page then gives items to fill the previous
		/// page's gaps and is compacted in turn, stopping at the first page that gives none.
		/// </summary>
		public bool Remove (ItemProgress item)
		{
			if (pages == null)
				return false;
			InventoryPage removedPage = null;
			foreach (var page in pages)
			{
				if (removedPage != null)
				{
					if (removedPage.MoveItemsFrom (page) < 1)
						break;
					removedPage = page;
					removedPage.MoveItems ();
				}
				else
				{
					foreach (var slot in page.Slots)
					{
						if (slot.Item == item)
						{
							slot.Item = null;
							removedPage = page;
							removedPage.MoveItems ();
							break;
						}
						if (slot.Item == null)
						{
							return false;
						}
					}
				}
			}
			return removedPage != null;
		}
		
		/// <summary>
		/// Appends one screen of new locked pages and returns the new page count, which UnlockPages
		/// uses as its loop bound.
		/// </summary>
		private int AddLockedScreen ()
		{
			var current = this.pages.Length;
			Array.Resize (ref this.pages, current + this.baseInventory.PagesOnScreen);
			for (int i = current; i < this.pages.Length; i++)
				this.pages [i] = new InventoryPage (this.baseInventory.SlotsPerPage);
			return this.pages.Length;
		}
	}

	
	
	public sealed class InventoryPage : IInitialization
	{
		private InventorySlot[] slots;
		private bool locked = true;
		
		private InventoryPage ()
		{
		}
		
		public InventoryPage (int slotsCount)
		{
			this.slots = new InventorySlot[slotsCount];
			for (int i = 0; i < slotsCount; i++)
			{
				this.slots [i] = new InventorySlot ();
			}
		}
		
		public bool Locked
		{
			get
			{
				return this.locked;
			}
		}
		
		public int SlotsCount
		{
			get
			{
				return this.slots == null ? 0 : this.slots.Length;
			}
		}
		
		public int EmptySlotsCount
		{
			get
			{
				return this.slots == null ? 0 : this.slots.Count (slot => slot.Item == null);
			}
		}
		
		public InventorySlot[] Slots
		{
			get
			{
				return this.slots;
			}
		}
		
		public void Unlock ()
		{
			this.locked = false;
		}
		
		public bool Add (ItemProgress item)
		{
			foreach (var slot in this.slots)
			{
				if (slot.Item == null)
				{
					slot.Item = item;
					return true;
				}
			}
			return false;
		}
		
		public bool Remove (ItemProgress item)
		{
			foreach (var slot in this.slots)
			{
				if (slot.Item == item)
				{
					slot.Item = null;
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Compacts the page in place, keeping item order. Each empty slot takes the next item
		/// found after it; startIndex only moves forward, so each slot is scanned at most once. It
		/// stops when no items remain beyond, and returns how many items moved.
		/// </summary>
		public int MoveItems ()
		{
			int count = 0;
			int startIndex = 0;
			int i = 0;
			int length = this.SlotsCount;
			for (int lenght = length - 1; i < lenght; i++)
			{
				if (this.slots[i].Item == null)
				{
					ItemProgress item = null;
					startIndex = startIndex <= i ? i + 1 : startIndex;
					for (; startIndex < length; startIndex++)
					{
						if (this.slots [startIndex].Item != null)
						{
							item = slots [startIndex].Item;
							this.slots [startIndex].Item = null;
							break;
						}
					}
					if (item != null)
					{
						count++;
						this.slots [i].Item = item;
					}
					else
					{
						break;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Fills this page's empty slots, in order, with items taken in order from the other page,
		/// emptying their old slots there. It stops when the other page has no items left, and
		/// returns how many items moved.
		/// </summary>
		public int MoveItemsFrom (InventoryPage page)
		{
			if (page == null)
				return 0;
			int count = 0;
			int pageSlotsIndex = 0;
			for (int thisIndex = 0, thisLenght = this.SlotsCount; thisIndex < thisLenght; thisIndex++)
			{
				if (this.slots[thisIndex].Item == null)
				{
					ItemProgress item = null;
					for (; pageSlotsIndex < page.SlotsCount; pageSlotsIndex++)
					{
						if (page.slots[pageSlotsIndex].Item != null)
						{
							item = page.slots[pageSlotsIndex].Item;
							page.slots[pageSlotsIndex].Item = null;
							break;
						}
					}
					if (item != null)
					{
						count++;
						this.slots [thisIndex].Item = item;
					}
					else
					{
						break;
					}
				}
			}
			return count;
		}
		
		/// <summary>
		/// Makes sure slots exists, sized by SlotsPerPage when missing, and that every entry holds
		/// a slot object.
		/// </summary>
		void IInitialization.Initialize ()
		{
			if (this.slots == null)
				this.slots = new InventorySlot[SingletonBehaviour<InventorySettings>.Instance.SlotsPerPage];
			for (int i = 0, count = this.slots.Length; i < count; i++)
			{
				if (this.slots [i] == null)
					this.slots [i] = new InventorySlot ();
			}
		}
	}

	public class InventorySlot
	{
		private ItemProgress item;

		public InventorySlot ()
		{
		}

		public InventorySlot (ItemProgress item) : this()
		{
			this.item = item;
		}

		public ItemProgress Item
		{
			get
			{
				return this.item;
			}
			set
			{
				this.item = value;
			}
		}
	}
}
