/*
 * Holds one hero's progress for a player: level, experience, soul count and equipped items, with
 * attack, defence, mana and the next-level threshold computed by formulas built from the hero's
 * settings. Both public constructors fill the fields and then call Initialize, which runs
 * InitializeItems. That step creates the formulas and resolves items through the owner's
 * inventory, so it does nothing until Owner and settings are both set. The items and equipment
 * arrays run in parallel: items holds equipped objects, and equipment holds their ids, with -1 for
 * an empty slot. Setting Expirience advances levels and appends LevelUpInfo snapshots, which
 * callers read through FirstLevelUpInfo, LastLevelUpInfo and AllLevelUps until ClearLevelUpInfos
 * empties them.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Game.Common;
using System.Collections;
using Game.Settings;


namespace Local
{
	public sealed class HeroProgress : MultitonBehaviour<HeroSettings, HeroProgress>, IInitialization, IBaseOwner
	{
		/// <summary>
		/// Before-and-after snapshot of one experience change. The "Previous" values come from the
		/// caller, and the current values are read from the hero inside the constructor, so it must
		/// be built after the hero's level and exp have been updated. Health is filled from the
		/// hero's Defense.
		/// </summary>
		public class LevelUpInfo
		{
			public int ReceivedExperience{ get; private set;}
			public int PreviousExperience{ get; private set;}
			public int PreviousTargetExperience{ get; private set;}
			public int PreviousLevel{ get; private set;}
			public int PreviousHealth{ get; private set;}
			public int PreviousAttack{ get; private set;}
			public int PreviousMana{ get; private set;}
			public int PreviousEffectValue{ get; private set;}
			public int Experience{ get; private set;}
			public int TargetExperience{ get; private set;}
			public int Level{ get; private set;}
			public int Health{ get; private set;}
			public int Attack{ get; private set;}
			public int Mana{ get; private set;}
			public int EffectValue{ get; private set;}
			
			private LevelUpInfo () {}
			
			public LevelUpInfo (int receivedExperience, int previousExperience, int previousTargetExperience, int previousLevel, int previousHealth, int previousAttack, int previousMana, int previousEffectValue, HeroProgress hero)
			{
				this.ReceivedExperience = receivedExperience;
				this.PreviousExperience = previousExperience;
				this.PreviousTargetExperience = previousTargetExperience;
				this.PreviousLevel = previousLevel;
				this.PreviousHealth = previousHealth;
				this.PreviousAttack = previousAttack;
				this.PreviousMana = previousMana;
				this.PreviousEffectValue = previousEffectValue;
				this.Experience = hero.Expirience;
				this.TargetExperience = hero.TargetExp;
				this.Level = hero.CurrentLevel;
				this.Health = hero.Defense;
				this.Attack = hero.Attack;
				this.Mana = hero.Mana;
				this.EffectValue = hero.AbilityFirstEffectValue;
			}
		}
		
		/// <summary>
		/// The settings this progress belongs to. It also feeds IBaseOwner.BaseObject and every
		/// formula and inventory rule below.
		/// </summary>
		[FieldName("hero"), MultitoneId] private HeroSettings settings;
		private int exp;
		private int currentLevel;
		private int currentSoulCount = 0;
		private ItemProgress[] items;
		/// <summary>
		/// Ids of equipped items, one per inventory slot, with -1 marking an empty slot.
		/// InitializeItems uses it to rebuild items from the owner's inventory.
		/// </summary>
		private long[] equipment;
		/// <summary>
		/// Filled by the Expirience setter and by InitializeItems. It is cleared only by
		/// ClearLevelUpInfos or by a setter call that changes nothing.
		/// </summary>
		[Ignore] private List<LevelUpInfo> levelUpInfos = new List<LevelUpInfo>();
		
		/// <summary>
		/// Set only in InitializeItems. TargetExp, Attack, Defense and Mana read these, so those
		/// properties need InitializeItems to have run with an Owner.
		/// </summary>
		[Ignore] private Formula formulaLevel;
		[Ignore] private Formula formulaAttack;
		[Ignore] private Formula formulaDefence;
		[Ignore] private Formula formulaMana;
		
		object IBaseOwner.BaseObject
		{
			get { return this.Settings; }
		}
		
		private HeroProgress ()
		{
		}
		
		public HeroProgress (HeroSettings baseHero, PlayerProgress owner = null) : this ()
		{
			this.settings = baseHero;
			this.exp = 0;
			this.currentLevel = this.settings.BaseLevel;
			// One slot per entry of the settings' Inventory, or none if Inventory is null. Every
			// slot starts empty, with a null item and -1 in equipment.
			this.items = new ItemProgress[this.settings.Inventory != null ? this.settings.Inventory.Length : 0];
			this.Owner = owner;
			for (int i = 0, count = this.items.Length; i < count; i++)
				this.items[i] = null;
			this.equipment = new long[this.items.Length];
			for (int i = 0, count = this.equipment.Length; i < count; i++)
				this.equipment[i] = -1;
			((IInitialization)this).Initialize ();
		}
		
		/// <summary>
		/// items must be non-null here: equipment is sized from it and gets each item's Id, or -1
		/// where an item is null.
		/// </summary>
		public HeroProgress (HeroSettings baseHero, int exp, int currentLevel, ItemProgress[] items, int currentSoulCount = 0, PlayerProgress owner = null) : this ()
		{
			this.settings = baseHero;
			this.exp = exp;
			this.currentLevel = currentLevel;
			this.items = items;
			this.CurrentSoulCount = currentSoulCount;
			this.Owner = owner;
			
			this.equipment = new long[items.Length];
			for (int i = 0, count = this.equipment.Length; i < count; i++)
				this.equipment [i] = items [i] == null ? -1 : items [i].Id;
			
			((IInitialization)this).Initialize ();
		}
		
		public HeroSettings Settings
		{
			get
			{
				return this.settings;
			}
		}
		
		public PlayerProgress Owner { get; set; }
		
		public bool IsMaxLevel
		{
			get { return this.currentLevel >= this.settings.MaxLevel; }
		}
		
		public bool IsCurrentMaxLevel
		{
			get { return this.currentLevel >= this.CurrentMaxLevel; }
		}
		
		/// <summary>
		/// Level cap for the moment: the lower of the settings' MaxLevel and the owner's Grade. For
		/// example, MaxLevel 30 with Grade 20 gives 20. It reads Owner, which must be set.
		/// </summary>
		public int CurrentMaxLevel
		{
			get { return Mathf.Min (this.settings.MaxLevel, this.Owner.Grade); }
		}
		
		public int AbilityFirstEffectValue
		{
			get
			{
				var res = 0;
				// Only the first effect of the active ability counts. With no effects the result
				// is 0, and with no value formula the effect is modified from 0.
				var firstEffect = this.Settings.AbilityActive.Effects.FirstOrDefault ();
				if (firstEffect != null)
				{
					var valueFormula = firstEffect.ValueFormula;
					if (valueFormula == null)
						res = firstEffect.ModifyValue (0);
					else		
						res = firstEffect.ModifyValue (valueFormula == null ? 0 : FormulaManager.GetFormula (valueFormula, this, null, null, null, null).ValueInt);
				}
				return res;
			}
		}
		
		public int Expirience
		{
			get
			{
				return this.exp;
			}
			// The value is the new total experience, not an increment. A value no higher than the
			// current exp, or a hero at the settings' MaxLevel, changes nothing and clears the
			// level-up list. Otherwise there are three cases: at the Grade-limited cap, exp is
			// clamped to TargetExp; crossing the threshold below the cap, the code levels up in a
			// loop; anything else adds within the current level.
			set
			{
				var maxL = this.settings == null ? 0 : this.settings.MaxLevel;
				if (this.exp >= value || this.currentLevel >= maxL)
				{
					this.levelUpInfos.Clear ();
					return;
				}
				var delta = value - this.exp;
				var val = value;
				var previousExp = this.exp;
				if (this.IsCurrentMaxLevel)
				{
					// Already at the current cap, so extra experience is capped at TargetExp. The
					// recorded amount is only what actually fit.
					this.exp = Mathf.Clamp (val, 0, this.TargetExp);
					this.LastLevelUpInfo = new LevelUpInfo (this.exp - previousExp, previousExp, this.TargetExp, this.CurrentLevel, this.Defense, this.Attack, this.Mana, this.AbilityFirstEffectValue, this);
				}
				else if (val >= this.TargetExp && this.currentLevel < this.CurrentMaxLevel)
				{
					// Each pass records one level. TargetExp is read again after the increment, so
					// the next check uses the new level's threshold. Example: level 1, exp 30,
					// thresholds 100 then 150, value 250. Pass one: level 2, val 150, exp 0,
					// received 70. Pass two: level 3, val 0, exp 0, received 150. Together these
					// make up the 220 delta.
					while (val >= this.TargetExp && this.currentLevel < this.CurrentMaxLevel)
					{
						var resetExpirience = this.exp;
						var prevTargetExp = this.TargetExp;
						var prevLevel = this.CurrentLevel;
						var prevDefense = this.Defense;
						var prevAttack = this.Attack;
						var prevMana = this.Mana;
						var effectValue = this.AbilityFirstEffectValue;
						++this.currentLevel;
						val -= prevTargetExp;
						var rec = 0;
						// If another level-up will follow, this step's snapshot shows exp 0. The
						// step received only what was needed to finish the old level.
						if (val >= this.TargetExp && this.currentLevel < this.CurrentMaxLevel)
						{
							this.exp = 0;
							rec = prevTargetExp - resetExpirience;
						}
						else
						{
							this.exp = Mathf.Clamp (val, 0, this.TargetExp);
							// Landing on the cap keeps at most TargetExp. Any excess beyond it is
							// not counted as received.
							if (this.IsCurrentMaxLevel)
								rec = val < this.TargetExp ? prevTargetExp - resetExpirience + val : prevTargetExp - resetExpirience + this.TargetExp;
							else
								rec = prevTargetExp - resetExpirience + val;
						}
						this.LastLevelUpInfo = new LevelUpInfo (rec, resetExpirience, prevTargetExp, prevLevel, prevDefense, prevAttack, prevMana, effectValue, this);
					}
				}
				else
				{
					// Gain within the current level: the whole delta is recorded, and exp is
					// clamped to at most TargetExp.
					this.exp = Mathf.Clamp (val, 0, this.TargetExp);
					this.LastLevelUpInfo = new LevelUpInfo (delta, previousExp, this.TargetExp, this.CurrentLevel, this.Defense, this.Attack, this.Mana, this.AbilityFirstEffectValue, this);
				}
			}
		}
		
		public int TargetExp
		{
			get
			{
				// The absolute value of the level formula, so a negative formula result still
				// gives a positive threshold.
				return Mathf.Abs (this.formulaLevel.ValueInt);
			}
		}
		
		public float NormalizedExpirience
		{
			get
			{
				return GetNormalizedExperience(this.exp, this.TargetExp);
			}
		}
		
		public int CurrentLevel
		{
			get
			{
				return this.currentLevel;
			}
		}
		
		public int GetItemsCount ()
		{
			return this.equipment.Length;
		}
		
		public ItemSettings.ItemType GetItemType (int index)
		{
			return this.settings.Inventory[index];
		}
		
		public static float GetNormalizedExperience(int expValue, int targetExpValue)
		{	
			// A target of 0 or less gives 0 instead of dividing. For example, 30 of 100 gives 0.3.
			return targetExpValue > 0 ? (float)expValue / (float)targetExpValue : 0f;
		}

		public static int GetUpgradeTarget(HeroSettings hero)
		{
			return SingletonBehaviour<HeroUpgrade>.Instance.GetHeroRarityUpgradeSoulTarget(hero);
		}

		/// <summary>
		/// Walks backwards through the UpgradeTo chain. At each step it finds a settings instance
		/// that upgrades into the current one, stopping when none does. It returns the rarity index
		/// of that first hero in the chain.
		/// </summary>
		public static int GetBaseRarityIndex(HeroSettings hero)
		{
			var baseHero = hero;
			var nextHero = hero;
			while(nextHero != null)
			{
				nextHero = MultitonBehaviour<object,HeroSettings>.AllInstances.FirstOrDefault(h=> h.UpgradeTo == baseHero.Id);
				baseHero = nextHero ?? baseHero;
			}
			return UI.Rarity.GetRarityIndex(baseHero.Rarity);
		}
		
		public ItemProgress GetItem (int index)
		{
			return this.items [index];
		}
		
		public bool HasItem (ItemProgress item)
		{
			if (item == null)
				return false;
			foreach (var equipped in this.items)
			{
				if (equipped != null && equipped.Id == item.Id)
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// Sum of three parts. Priority 0–299 scores 1, 300–599 scores 2, 600–899 scores 4, and
		/// anything else, including negatives, scores 3. Rarity scores the whole part of log2 of
		/// its numeric value. The current level is added as is. For example, priority 450, rarity
		/// value 8 and level 12 give 2 + 3 + 12 = 17.
		/// </summary>
		public int Power
		{
			get
			{
				var priorityScore = 0;
				var priority = this.Settings.AbilityActive.ActivationPriority;
				if (priority >= 0 && priority < 300)
				{
					priorityScore = 1;
				}
				else if (priority >= 300 && priority < 600)
				{
					priorityScore = 2;
				}
				else if (priority >= 600 && priority < 900)
				{
					priorityScore = 4;
				}
				else
				{
					priorityScore = 3;
				}
				var rarityScore = (int)Math.Log ((int)this.Settings.Rarity, 2);
				return priorityScore + rarityScore + this.currentLevel;
			}
		}
		
		/// <summary>
		/// Matches by Id, not by reference, so a different object with the same Id is found. It
		/// returns -1 for null or when nothing matches.
		/// </summary>
		public int GetItemIndex (ItemProgress item)
		{
			if (item == null)
				return -1;
			for (int i = 0, count = this.items.Length; i < count; i++)
			{
				var equipped = this.items[i];
				if (equipped != null && equipped.Id == item.Id)
					return i;
			}
			return -1;
		}
		
		/// <summary>
		/// Only the slot type is checked here; minimum level and class are checked in
		/// InitializeItems. The previous occupant is popped and returned, or null if the slot was
		/// empty. The player's progress is saved through the PlayerProgress singleton, not through
		/// Owner.
		/// </summary>
		public ItemProgress PutItem (int index, ItemProgress item)
		{
			if (item.Settings.Type != this.settings.Inventory [index])
				throw new ArgumentException ("Попытка установить вещь в не предназначенный для того слот");
			var popedItem = this.PopItem (index);
			this.items [index] = item;
			this.equipment [index] = item.Id;
			PlayerProgress.Instance.Save ();
			return popedItem;
		}
		
		/// <summary>
		/// Empties the slot in both arrays and returns what was there. Unlike PutItem, it does not
		/// save.
		/// </summary>
		public ItemProgress PopItem (int index)
		{
			var resItem = this.items[index];
			this.items [index] = null;
			this.equipment [index] = -1;
			return resItem;
		}
		
		public int WeaponAttack
		{
			get
			{
				return this.GetValueSum (ItemSettings.ItemType.Weapon);
			}
		}
		
		public int ArmorDefense
		{
			get
			{
				return this.GetValueSum (ItemSettings.ItemType.Armor);
			}
		}
		
		/// <summary>
		/// Adds up the value of every AddMaxHpEffect on every equipped item.
		/// </summary>
		public int ThingDefense
		{
			get
			{
				return GetThingsHealthAddition ();
			}
		}
		
		public int Attack
		{
			get
			{
				return this.formulaAttack.ValueInt;
			}
		}
		
		public int Defense
		{
			get
			{
				return this.formulaDefence.ValueInt;
			}
		}

		public int Mana
		{
			get
			{
				return this.formulaMana.ValueInt;
			}
		}
		
		public LevelUpInfo FirstLevelUpInfo
		{
			get
			{
				return this.levelUpInfos.FirstOrDefault ();
			}
		}
		
		/// <summary>
		/// The setter appends instead of replacing, so every assignment adds one entry to the
		/// history.
		/// </summary>
		public LevelUpInfo LastLevelUpInfo
		{
			private set
			{
				this.levelUpInfos.Add (value);
			}
			
			get
			{
				return this.levelUpInfos.LastOrDefault ();
			}
		}
		
		public IEnumerable<LevelUpInfo> AllLevelUps
		{
			get
			{
				return this.levelUpInfos;
			}
		}
		
		public void ClearLevelUpInfos ()
		{
			this.levelUpInfos.Clear ();
		}
		
		/// <summary>
		/// LevelProducts is indexed by the current level. It gives 0 when there is no table or the
		/// level is past its end.
		/// </summary>
		public int NextLevelUpPrice
		{
			get
			{
				if (this.Settings.LevelProducts == null || this.currentLevel >= this.Settings.LevelProducts.Length)
					return 0;
				return this.Settings.LevelProducts [this.currentLevel];
			}
		}
		
		public int CurrentSoulCount
		{
			get
			{
				return this.currentSoulCount;
			}
			set
			{
				// Negative values are stored as 0, but the log line prints the value as passed in.
				this.currentSoulCount = value < 0 ? 0 : value;
				Debug.Log ("Soul count for hero "+ this.Settings.Id +" is now " + value);
			}
		}
		
		public ItemProgress[] Items
		{
			get { return items; }
		}
		
		void IInitialization.Initialize ()
		{
			if (this.settings == null)
				return;
			this.InitializeItems ();
		}
		
		/// <summary>
		/// Adds CurrentValue of the equipped items whose settings type matches. Empty slots are
		/// skipped.
		/// </summary>
		private int GetValueSum (ItemSettings.ItemType type)
		{
			var sum = 0;
			foreach (var item in this.items)
			{
				if (item != null && item.Settings.Type == type)
					sum += item.CurrentValue;
			}
			return sum;
		}
		
		private int GetThingsHealthAddition ()
		{
			var sum = 0;
			foreach (var item in this.items)
			{
				if (item == null || item.Settings.Effects == null)
					continue;
				foreach (var effect in item.Settings.Effects)
				{
					if (effect == null)
						continue;
					if (effect is AddMaxHpEffect)
					{
						var valueFormula = effect.ValueFormula;
						// The item is passed as the formula's last context argument, where the
						// hero is null. The hero-stat formulas do the reverse.
						sum += effect.ModifyValue (valueFormula == null ? 0 : FormulaManager.GetFormula (valueFormula, null, null, null, null, item).ValueInt);
					}
				}
			}
			return sum;
		}
		
		/// <summary>
		/// Needs both Owner and settings; without them nothing is set up, not even the formulas.
		/// Runs in this order: build the formulas, size equipment to the inventory, rebuild items
		/// from ids, drop items that no longer qualify, then record a baseline level-up entry.
		/// </summary>
		public void InitializeItems ()
		{
			if (this.Owner == null || this.settings == null)
				return;
			this.formulaLevel = FormulaManager.GetFormula (this.settings.FormulaLevel, this, null, null, null, null);
			this.formulaAttack = FormulaManager.GetFormula (this.settings.FormulaAttack, this, null, null, null, null);
			this.formulaDefence = FormulaManager.GetFormula (this.settings.FormulaDefence, this, null, null, null, null);
			this.formulaMana = FormulaManager.GetFormula (this.settings.AbilityActive.ManaCost, this, null, null, null, null);
			if (this.equipment == null)
			{
				this.equipment = new long[this.settings.Inventory.Length];
				for (int i = 0, count = this.equipment.Length; i < count; i++)
					this.equipment[i] = -1;
			}
			else if (this.settings.Inventory != null && this.equipment.Length < this.settings.Inventory.Length)
			{
				// equipment only grows to match a longer Inventory. Slots that were added start
				// empty.
				var oldLength = this.equipment.Length;
				Array.Resize (ref this.equipment, this.settings.Inventory.Length);
				for (int i = oldLength, count = this.equipment.Length; i < count; i++)
					this.equipment[i] = -1;
			}

			// With no items array, every id is looked up in the owner's inventory. An id that is
			// not found there resets that slot to -1.
			if (this.items == null)
			{
				this.items = new ItemProgress[this.equipment.Length];
				for (int i = 0, count = this.equipment.Length; i < count; i++)
				{
					if (this.equipment [i] < 0)
						this.items [i] = null;
					else if ((this.items [i] = this.Owner.Inventory.GetItemById (this.equipment[i])) == null)
						this.equipment [i] = -1;
				}
			}
			else
			{
				// Where equipment says the slot is empty but items still holds an object with an
				// id, that object is looked up again by id and its id copied back. Elsewhere the
				// id in equipment wins.
				for (int i = 0, count = Mathf.Min(this.equipment.Length, this.items.Length); i < count; i++)
				{
					if (this.equipment [i] < 0)
					{
						if (this.items [i] != null && this.items[i].Id > - 1)
						{
							if ((this.items [i] = this.Owner.Inventory.GetItemById (this.items [i].Id)) == null)
								this.equipment [i] = -1;
							else
								this.equipment[i] = this.items[i].Id;
						}
						else
						{
							this.items [i] = null;
						}
					}
					else if ((this.items [i] = this.Owner.Inventory.GetItemById (this.equipment[i])) == null)
						this.equipment [i] = -1;
				}
				// items is then grown or cut to the length of equipment, so both arrays index the
				// same slots.
				if (this.items.Length < this.equipment.Length)
				{
					var oldLength = this.items.Length;
					Array.Resize (ref this.items, this.equipment.Length);
					for (int i = oldLength, count = this.items.Length; i < count; i++)
					{
						if (this.equipment [i] < 0)
							this.items [i] = null;
						else if ((this.items [i] = this.Owner.Inventory.GetItemById (this.equipment[i])) == null)
							this.equipment [i] = -1;
					}
				}
				else if (this.items.Length > this.equipment.Length)
				{
					Array.Resize (ref this.items, this.equipment.Length);
				}
			}

			
			// An item is unequipped if its type does not match the slot, if its MinLvl is above
			// the hero's level, or if its class bits do not include all of the hero's class bits.
			// For example, hero class 0100 with item class 0110 keeps the item, but item class
			// 0010 drops it.
			for (int i = 0, count = this.equipment.Length; i < count; i++)
			{
				var item = this.items[i];
				if (item == null)
					continue;
				if (item.Settings.Type != this.settings.Inventory [i] 
				    || item.Settings.MinLvl > this.CurrentLevel 
				    || (item.Settings.Class & this.Settings.Class) != this.Settings.Class)
				{
					this.equipment[i] = -1;
					this.items[i] = null;
				}
			}

			// Baseline entry with 0 received and the same values before and after.
			// FirstLevelUpInfo then holds the state as it was before any later experience change.
			this.LastLevelUpInfo = new LevelUpInfo (0, this.exp, this.TargetExp, this.currentLevel, this.Defense, this.Attack, this.Mana, this.AbilityFirstEffectValue, this);
		}
	}
}
