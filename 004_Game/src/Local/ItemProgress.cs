/*
 * Represents one owned item: its settings, its rolled CurrentValue within the settings' ItemValue
 * range, an Id, and optional named integer values. Both constructors with settings clamp
 * CurrentValue and build the key lookup through Initialize. Sell removes the item from the
 * player's inventory, unequips it from heroes and credits the player. Reforge and ReforgeTo
 * replace the rolled value.
 */
using System.Collections.Generic;
using System;
using Game.Common;
using Game.Settings;


namespace Local
{
    public class KeyValue
    {
        public string key;
        public int value;

        private KeyValue () {}

        public KeyValue (string key, int value)
        {
            this.key = key;
            this.value = value;
        }
    }

	public sealed class ItemProgress : IBaseOwner, IInitialization
	{
		private static System.Random UUIDRandom = new System.Random ();
		private ItemSettings item;

        /// <summary>
        /// values is the source list. valueByKey is a lookup built from it in Initialize, and
        /// GetValue reads only the lookup.
        /// </summary>
        [Ignore] private KeyValue[] values;
        [Ignore] private Dictionary<string, int> valueByKey = new Dictionary<string, int>();
		private int bindedHeroId;
		/// <summary>
		/// Stays at int.MinValue until Initialize runs with settings, which then clamps it up to
		/// ItemValue.min.
		/// </summary>
		private int currentValue = int.MinValue;
		private long id = -1;
		
		object IBaseOwner.BaseObject
		{
			get { return this.Settings; }
		}
		public ItemProgress ()
		{
		}
		
		public ItemProgress (ItemSettings baseItem) : this ()
		{
			this.item = baseItem;
			this.currentValue = this.item.ItemValue.min;
			((IInitialization)this).Initialize ();
		}

		public ItemProgress (ItemSettings baseItem, long itemId, int currentValue, int bindedHeroid, KeyValue[] values)
		{
			this.item = baseItem;
			this.currentValue = currentValue;
			this.bindedHeroId = bindedHeroid;
			this.Id = itemId;
			this.values = values;
			((IInitialization)this).Initialize ();
		}

		public long Id
		{
			get
			{
				return this.id;
			}
			set
			{
				this.id = value;
			}
		}
		
		public int CurrentValue
		{
			get
			{
				return this.currentValue;
			}
		}
		
		public ItemSettings Settings
		{
			get
			{
				return this.item;
			}
		}
        /// <summary>
        /// Returns 0 and logs an error for a null or empty key, or for a key missing from the
        /// lookup.
        /// </summary>
        public int GetValue (string key)
        {
            if (string.IsNullOrEmpty (key))
            {
                Debug.LogError ("Local.Item.GetValue(null)");
                return 0;
            }

            if (this.valueByKey.ContainsKey (key))
                return this.valueByKey[key];
            else
            {
				Debug.LogErrorF ("Local.Item(id = {0}).GetValue(\"{1}\") key not found!", item == null ? -1 :item.Id, key);
                return 0;
            }
        }
		
		/// <summary>
		/// Returns false and does nothing else if the inventory does not hold this object.
		/// Otherwise it unequips it from every hero whose slot has the same Id. It then adds a
		/// random amount from CostOfSaleRange to diamonds, or to gold for any other currency.
		/// </summary>
		public bool Sell (ItemSettings.ItemCurrency currency = ItemSettings.ItemCurrency.Gold)
		{
			if (!PlayerProgress.Instance.Inventory.Remove (this))
				return false;
			foreach (var hero in PlayerProgress.Instance.HeroesInSquadAndCollection)
			{
				if (hero.HasItem (this))
					hero.PopItem (hero.GetItemIndex (this));
			}
			
			if (currency == ItemSettings.ItemCurrency.Diamond)
				PlayerProgress.Instance.Diamond += this.item.CostOfSaleRange.Random;
			else
				PlayerProgress.Instance.Gold += this.item.CostOfSaleRange.Random;
			
			return true;
		}
		
        /// <summary>
        /// Returns a new list each call. The KeyValue objects in it are the same ones held by this
        /// item.
        /// </summary>
        public List<KeyValue> GetValues ()
        {
            return this.values == null
				? new List<KeyValue>() 
				: new List<KeyValue> (this.values);
        }
		
		/// <summary>
		/// Clamps CurrentValue into the ItemValue range; for example, with range 10–20, 25 becomes
		/// 20. Entries with null keys are skipped, and for a repeated key the first one wins. The
		/// lookup is not cleared here, so a rebuild has to clear it first, as ReforgeTo does.
		/// </summary>
		void IInitialization.Initialize ()
		{
			if (this.item != null)
			{
				this.currentValue = Mathf.Clamp (this.currentValue, this.item.ItemValue.min, this.item.ItemValue.max);
                if (this.values != null)
                {
                    for (int i = 0, count = this.values.Length; i < count; i++)
                    {
                        var v = this.values[i];
                        if (v.key != null && !this.valueByKey.ContainsKey (v.key))
                            this.valueByKey.Add (v.key, v.value);
                    }
                }
			}
		}

        public bool Reforge(int newValue)
        {
			// The range check includes both ends: with range 10–20, 20 is accepted and 21
			// rejected. Non-reforgeable items always return false.
			if (this.Settings.IsReforgable && newValue >= this.Settings.ItemValue.min && newValue <= this.Settings.ItemValue.max)
            {
                this.currentValue = newValue;
                return true;
            }
            return false;
        }
		
		public void ReforgeTo (ItemProgress reforgedItem)
		{
			if (reforgedItem != null)
			{
				this.currentValue = reforgedItem.currentValue;
				// The other item's values array is shared by reference. The lookup is then rebuilt
				// from it after being cleared.
				this.values = reforgedItem.values;
				this.valueByKey.Clear ();
				((IInitialization)this).Initialize ();
			}
			else
			{
				Debug.LogWarningF ("Try item progressId={0} settingsId={1} name={2} reforgeTo NULL item", Id, this.item.Id, this.item.ItemName);
			}
		}
	}
}
