/*
 * Describes PvE battles grouped into instances and reads and writes each battle's star progress in
 * PlayerProgress, keyed by instance id and battle index. BattleInfo holds one battle's configured
 * data: the bot player, one reward tier per star, an optional fixed rune layout and rune chances.
 * Instance groups battles, drops invalid ones during its initialization and hands each kept battle
 * a back reference to itself. Until that reference is set, every progress-related BattleInfo
 * member returns a default or does nothing. Instance.Complete scores a battle by turn count, opens
 * the next one and asks the area to complete; Reward carries currencies, items, heroes and chests.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Game.Settings;
using Game.Common;
using Match3.Common;
using Match3.Field;
using System.Linq;
using Match3.Game.Utils;
using Protocol.Progress;

namespace Local
{
    using PlayerPrefs = Match3.PlayerPrefs;

    /// <summary>
    /// Represent description of battle
    /// </summary>
    public sealed class BattleInfo : IInitialization
    {
		/// <summary>
		/// The five classes that every battle's runesChances is expected to cover; Initialize logs
		/// a warning for each one that is left uncovered.
		/// </summary>
		[Ignore] private static HeroClass[] mustHaveRunesClasses = new HeroClass[] { HeroClass.Berserk, HeroClass.Ranger, HeroClass.Thief, HeroClass.Warrior, HeroClass.Wizard};
		/// <summary>
		/// Bitwise union of mustHaveRunesClasses, built by the first constructor call; the value
		/// None means it has not been built yet.
		/// </summary>
		[Ignore] private static HeroClass mustHaveRunesClassesMerged = Match3.Common.HeroClass.None;

		/// <summary>
		/// String values stored under the legacy per-battle PlayerPrefs key;
		/// OldPrefsRestoreAndDelete switches on them.
		/// </summary>
		public const string PREFS_OPENED = "opened";
		public const string PREFS_COMPLETED = "completed";

        /// <summary>
        /// Codes stored in the field layout. CreateRune maps them to HeroClass, with Bard mapping
        /// to Thief and Wild mapping to All.
        /// </summary>
        private enum RuneType
        {
            Warrior = 1,
            Berserk = 2,
            Ranger = 3,
            Bard = 4,
            Wizard = 5,
            Wild = 6,
        }

        /// <summary>
        /// The default of -1 fails IsValid, so a battle with no configured id is dropped by
        /// Instance initialization.
        /// </summary>
        private int id = -1;
        private string title;
        private string areaImage;
        private PlayerBotInfo player;
        private BattleDescription startInfo = new BattleDescription();
        private BattleDescription winInfo = new BattleDescription();
        private BattleDescription loseInfo = new BattleDescription();
        /// <summary>
        /// Optional fixed layout, with rows stored top first and each row indexed by x; null means
        /// a random field. Initialize sets it to null when its size does not match FieldSettings.
        /// </summary>
        private RuneType[][] field;
        /// <summary>
        /// Indexed by star tier: rewards[i] is granted for reaching i + 1 stars, and its MaxTurns
        /// is the turn limit for that star count. Several methods index up to MaxStars - 1, so
        /// three entries are expected.
        /// </summary>
        private Reward[] rewards;
        private RuneBattleChance[] runesChances;

        /// <summary>
        /// Assigned by Instance initialization; while it is null, the star, progress and opening
        /// members return 0 or false, or do nothing.
        /// </summary>
        [Ignore]
        private Instance instance;
        /// <summary>
        /// Held in memory only, not in PlayerProgress.
        /// </summary>
        [Ignore]
        private int lastAttemptStars = 0;
		/// <summary>
		/// Cached position of this battle in instance's battle array; -1 means it has not been
		/// looked up yet.
		/// </summary>
		[Ignore]
        private int index = -1;

		private BattleInfo()
		{
			// The mask is static, so it is built once and shared by all battles.
			if(mustHaveRunesClassesMerged == Match3.Common.HeroClass.None)
			{
				foreach(HeroClass hClass in mustHaveRunesClasses)
				{
					mustHaveRunesClassesMerged |= hClass;
				}
			}
		}

		public bool IsValid
        {
            get
            {
				// Instance initialization keeps only battles that pass this check. It needs a
				// non-negative id, a title, a player with at least one hero and a rewards array.
				if ((id < 0) ||
					(string.IsNullOrEmpty(title)) ||
					(player == null) ||
					(player.Heroes == null) ||
					(player.Heroes.Length < 1) ||
					(rewards == null))
				{
					return false;
				}

				// A single null hero entry is enough to reject the battle.
				for(int i = 0, lenI = player.Heroes.Length; i < lenI; ++i)
				{
					if(player.Heroes[i] == null)
					{
						return false;
					}
				}

				return true;
			}
        }

        public int Id { get { return id; } }
        public string Title { get { return title; } }
        public string AreaImage { get { return areaImage; } }
        public BattleDescription StartInfo { get { return startInfo; } }
        public BattleDescription WinInfo { get { return winInfo; } }
        public BattleDescription LoseInfo { get { return loseInfo; } }
        public PlayerBotInfo Player { get { return player; } }

        public int GetIndex()
        {
            // Without an instance there is nothing to look up.
            if (instance == null) return -1;
			if (index >= 0) return index;
			// A failed lookup stores -1, so the lookup runs again on the next call instead of
			// caching the miss.
			return index = instance.GetBattleIndexById(Id);
        }

        /// <summary>
        /// Return true if this battle is opened, but may be not completed.
        /// </summary>
        public bool IsOpened
        {
            get
            {
                if (instance == null) return false;

                var progress = Progress;
                var index = GetIndex();

                // A later battle opens once the recorded completed count reaches its index; for
                // example, index 3 opens once CompletedBattlesCount is at least 3.
                if (index > 0)
                {
                    return progress != null && index <= progress.CompletedBattlesCount;
                }
                else
                {
                    // The first battle (index 0, or -1 when the lookup fails) depends on the area:
                    // it is open in the first area or an unknown area, otherwise only once the
                    // previous area is completed.
                    var areaIndex = SingletonBehaviour<AreaSystem>.Instance.GetIndex(instance.Area);
                    if (areaIndex < 1) return true;
                    else
                    {
                        return SingletonBehaviour<AreaSystem>.Instance.GetByIndex(areaIndex - 1).IsCompleted(PlayerProgress.Instance);
                    }
                }
            }
        }

        /// <summary>
        /// Return true if this battle is completed(have stars more that 0).
        /// </summary>
        public bool IsCompleted { get { return Stars > 0; } }

        /// <summary>
        /// Looked up fresh on every access and dereferences instance, so each caller checks
        /// instance for null first.
        /// </summary>
        private PlayerProgress.InstanceProgress Progress { get { return PlayerProgress.Instance.GetInstanceProgress(instance.Id); } }

        /// <summary>
        /// Return number of complete stars for this battle.
        /// </summary>
        public int Stars {
            get {
                if (instance == null) return 0;
                // With no progress record the battle reads 0 stars, and so IsCompleted is false.
                return Progress == null ? 0 : Progress.GetStars(GetIndex());
            }
            set {
                if (instance == null) return;
                // The setter does nothing until a progress record exists for the instance; Open is
                // what creates it.
                if (Progress != null)
                    Progress.ChangeStars(GetIndex(), value);
            }
        }

        public int PreviousStars {
            get
            {
                if (instance == null) return 0;
                if (Progress == null) return 0;
                // PreviousStars is the lower bound of the tiers that GetReward grants.
                var battle = Progress.GetBattle(GetIndex());
                return battle == null ? 0 : battle.PrevStars;
            }
            set
            {
                if (instance == null) return;
                if (Progress != null)
                    Progress.ChangePrevStars(GetIndex(), value);
            }
        }

        public int LastAttemptStars
        {
            get
            {
                // Reads 0 until progress records at least one star, even when a value has already
                // been stored.
                if (instance == null || !IsCompleted) return 0;
                return lastAttemptStars;
            }
            set
            {
                if (instance == null) return;
                lastAttemptStars = value;
            }
        }
	    
        public int NumberOfCompleted {
            get {
                if (instance == null) return 0;
                if (Progress == null) return 0;
                // Count of completions kept in the battle's progress record; 0 when there is no
                // record or the battle has no entry.
                var battle = Progress.GetBattle(GetIndex());
                return battle == null ? 0 : battle.Counter;
            }
        }

        /// <summary>
        /// True once Stars reaches 3.
        /// </summary>
        public bool IsAllRewardsTaken { get { return Stars >= MaxStars; } }

        /// <summary>
        /// Return true if Chest was taken for completing this battle.
        /// </summary>
        public bool ChestTaken {
            get {
                if (instance == null) return false;
                return Progress != null && Progress.WasChestTaken(GetIndex());
            }
            set {
                if (instance == null) return;
                if (Progress != null)
                    Progress.TakeReward(GetIndex(), value);
            }
        }
		
		public Instance Instance { get { return instance; } }
		
        /// <summary>
        /// Also true after Initialize discards a layout whose size is wrong.
        /// </summary>
        public bool RandomField { get { return field == null; } }
		
        public IEnumerable<RuneBattleChance> RunesChances { get { return runesChances; } }

        /// <summary>
        /// Fixed at 3 and used as the loop bound over rewards.
        /// </summary>
        public int MaxStars { get { return 3; } }

        public void UpdateStars(int newStars)
        {
            if (instance == null) return;
            if (Progress != null)
                Progress.UpdateStars(GetIndex(), newStars);
        }

        public HeroSettings SearchHeroInReward()
        {
            // HeroesConverted builds a new converted array on each access, and this lambda reads
            // it twice per tier; returns null when no tier has a hero.
            return rewards.Where(t => t.HeroesConverted != null && t.HeroesConverted.Length > 0).Select(t => t.HeroesConverted[0]).FirstOrDefault();
        }

        public ItemSettings SearchItemInReward()
        {
            return rewards.Where(t => t.Items != null && t.Items.Length > 0).Select(t => t.Items[0]).FirstOrDefault();
        }

        public int SearchBigCoinsInReward()
        {
            // Returns 0 when no tier qualifies. With the default limit of -1, the first tier
            // always qualifies because Reward clamps negative gold to 0.
            return rewards.Where(t => t.Gold >= instance.BigCoinsLimit).Select(t => t.Gold).FirstOrDefault();
        }

        public int SearchBigGemsInReward()
        {
            return rewards.Where(t => t.Diamond >= instance.BigGemsLimit).Select(t => t.Diamond).FirstOrDefault();
        }

        public TreasureChestSettings SearchChestInReward()
        {
            // Only the first three tiers are searched; the first chest of the lowest tier that has
            // one is returned.
            for (var i = 0; i < MaxStars; ++i)
            {
                if (rewards[i].TreasureChests != null && rewards[i].TreasureChests.Length > 0)
                {
                    return rewards[i].TreasureChests[0];
                }
            }
            return null;
        }

        /// <summary>
        /// Grants only the tiers earned since the previous result. For example, PreviousStars 1 and
        /// Stars 3 sum rewards[1] and rewards[2]; if Stars is not above PreviousStars, the loop
        /// adds nothing.
        /// </summary>
        public Reward GetReward()
        {
            int softCurrency = 0;
            int hardCurrency = 0;
            int glory = 0;

            var items = new List<ItemSettings>();
            var heroes = new List<HeroSettings>();
            var treasures = new List<TreasureChestSettings>();

            var previousStars = PreviousStars;
            var stars = Stars;

            for (int i = previousStars; i < stars; ++i)
            {
                softCurrency += rewards[i].Gold;
                hardCurrency += rewards[i].Diamond;
                glory += rewards[i].Glory;
                heroes.AddRange(rewards[i].HeroesConverted);
                items.AddRange(rewards[i].Items);

                var treasureChests = rewards[i].TreasureChests;
                if (treasureChests != null && treasureChests.Length > 0)
                {
                    treasures.AddRange(treasureChests);
                }
            }

            // Adds the third tier's chests again when three stars were already held, this attempt
            // also scored three and the chest is not yet marked as taken.
            if (!ChestTaken && previousStars == MaxStars && LastAttemptStars == MaxStars)
            {
                var treasureChests = rewards[previousStars - 1].TreasureChests;//PreviousStars always > 0 if we here
                if (treasureChests != null && treasureChests.Length > 0)
                {
                    treasures.AddRange(treasureChests);
                }
            }

            // The constructor's argument order is soft, glory, maxTurns, hard; maxTurns is 0 here
            // because a summed grant has no turn limit.
            return new Reward(softCurrency, glory, 0, hardCurrency, items.ToArray(), heroes.ToArray(), treasures.ToArray());
        }

        public Reward GetRewardForBigBossEvent(int turnsCount)
        {
            // The reversed search picks the lowest tier whose MaxTurns allows turnsCount. The
            // result overwrites Stars and the reward sums tiers up to it, without chests.
            int eventCompletedStatus = GetCompletedStatus(turnsCount, true);
            Stars = eventCompletedStatus;
            return GetRewardByStatus(eventCompletedStatus);
        }

        public Reward GetRewardForInvasionEvent(int turnsCount)
        {
            // The forward search picks the highest tier that allows turnsCount; otherwise it works
            // like GetRewardForBigBossEvent.
            int eventCompletedStatus = GetCompletedStatus(turnsCount, false);
            Stars = eventCompletedStatus;
            return GetRewardByStatus(eventCompletedStatus);
        }

        public PlayerProgress CreatePlayer()
        {
            // Builds a separate PlayerProgress for the bot opponent: zero counters, its name and
            // heroes, an empty inventory, the maximum lives and the current UTC time.
            return new PlayerProgress(
                0, 0, 0, 0, 0, 0,
                player.Name,
                new SquadProgress(player.Heroes),
                new InventoryProgress(),
                new HashSet<HeroProgress>(),
                new HashSet<int>(),
                PlayerSettings.Instance.MaxLifes,
                DateTime.UtcNow,
                DateTime.UtcNow,
                0, 0);
        }

        public int GetRewardInfosCount()
        {
            return rewards.Length;
        }

        public Reward GetRewardInfoByIndex(int index)
        {
            // Returns a copy so callers cannot alter the configured tier; returns null when index
            // is out of range.
            return (index < 0 || index >= rewards.Length) ? null : rewards[index].Clone();
        }

        /// <summary>
        /// Create rune by its position and color.
        /// </summary>
        public HeroClass CreateRune(int x, int y, Field gameField)
        {
            // No fixed layout, or a y outside the rows, yields None.
            if (field == null || y < 0 || y >= field.Length)
                return HeroClass.None;

            // y counts from the bottom: with 8 rows, y = 0 reads field[7] and y = 7 reads
            // field[0].
            var row = field[field.Length - y - 1];//Y = 0 is last row
            if (x < 0 || x >= row.Length)
                return HeroClass.None;

            // Any code outside the enum, including 0, falls to None.
            switch (row[x])
            {
                case RuneType.Warrior:
                    return HeroClass.Warrior;

                case RuneType.Berserk:
                    return HeroClass.Berserk;

                case RuneType.Ranger:
                    return HeroClass.Ranger;

                case RuneType.Bard:
                    return HeroClass.Thief;

                case RuneType.Wizard:
                    return HeroClass.Wizard;

                case RuneType.Wild:
                    return HeroClass.All;

                default:
                    return HeroClass.None;
            }
        }

        /// <summary>
        /// Unblock it battle info for playing.
        /// </summary>
        public void Open()
        {
            // Does nothing when the battle is already open or has no instance.
            if (instance == null || IsOpened) return;

            // Creates the instance's progress record through a battle entry at index 0 with 0
            // stars, only when no record exists yet.
            if (Progress == null)
                PlayerProgress.Instance.AddBattle(instance.Id, 0, 0);
        }


        /// <summary>
        /// Mark that this battle info completed.
        /// </summary>
        public void CompleteWithStars(int newStars, bool takeReward = false)
        {
			// Unlike the other members, this one has no null check on instance.
			var index = GetIndex();
			// A one-off analytics event for one specific instance and battle index 29, fired only
			// while LastAttemptStars still reads 0.
			if (instance.Id == 236105750 && LastAttemptStars == 0 && index == 29)
			{
				GameAnalyticsTracker.CompletedArea10();
			}
			// Stored before AddBattle; because of the IsCompleted check in the getter, the value
			// becomes readable once progress records stars.
			LastAttemptStars = newStars;
            PlayerProgress.Instance.AddBattle(instance.Id, GetIndex(), newStars);
        }

        private void Complete(int turnsCount)
        {
            if (instance == null) return;
            // Reached from Instance.Complete by method name; it uses the forward, highest-tier
            // search.
            CompleteWithStars(GetCompletedStatus(turnsCount, false), true);
        }

        private int GetCompletedStatus(int turnsCount, bool isReversed)
        {
            // Starts at one star, so a turn count above every MaxTurns still scores 1.
            int eventCompletedStatus = 1;
            for (var i = 0; i < MaxStars; i++)
            {
                // For example, with MaxTurns 30, 20, 10 and turnsCount 15, tiers 0 and 1 match:
                // the forward search gives 2 and the reversed search gives 1.
                if (rewards[i].MaxTurns >= turnsCount)
                {
                    eventCompletedStatus = i + 1;
                    if (isReversed) break;
                }
            }

            // A three-star result drops to two when a chest is among the first three tiers, it has
            // not been taken, and either the treasury has no empty slot or the last server
            // connection failed.
            if (eventCompletedStatus == MaxStars && !ChestTaken && SearchChestInReward() != null &&
                (!TreasuryController.Instance.HasEmptySlots() || !HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.IsLastConnectionSuccess))
            {
                return eventCompletedStatus - 1;
            }
            return eventCompletedStatus;
        }

        private Reward GetRewardByStatus(int eventCompletedStatus)
        {
            int softCurrency = 0;
            int hardCurrency = 0;
            int glory = 0;
            var items = new List<ItemSettings>();
            var heroes = new List<HeroSettings>();
            // A status of 0 or less gives an empty reward. A positive status sums tiers 0 to
            // status - 1, and chests are never included.
            if (eventCompletedStatus <= 0) return new Reward(softCurrency, glory, 0, hardCurrency, items.ToArray(), heroes.ToArray(), new TreasureChestSettings[0]);

            for (int i = 0; i < eventCompletedStatus; ++i)
            {
                softCurrency += rewards[i].Gold;
                hardCurrency += rewards[i].Diamond;
                glory += rewards[i].Glory;
                heroes.AddRange(rewards[i].HeroesConverted);
                items.AddRange(rewards[i].Items);
            }
            return new Reward(softCurrency, glory, 0, hardCurrency, items.ToArray(), heroes.ToArray(), new TreasureChestSettings[0]);
        }

        /// <summary>
        /// Prefix of the legacy PlayerPrefs keys; for example, instance 5 and battle 12 give
        /// "inst_5_battle_12" as the main key.
        /// </summary>
        string KeyStart { get { return "inst_" + instance.Id + "_battle_"; } }

        /// <summary>
        /// Moves legacy PlayerPrefs state for this battle into PlayerProgress once, then queues the
        /// old keys for deletion. It stops early if the main key is absent.
        /// </summary>
        void OldPrefsRestoreAndDelete()
        {
            if (instance == null) return;
            string key, value;

            key = KeyStart + Id;
            if (!PlayerPrefs.HasKey(key))
                return;
            value = PlayerPrefs.GetString(key, string.Empty);
            PlayerPrefs.DeleteKeyPostoponed(key);

            key = KeyStart + Id + "_completed_status";
            int completedStatus = PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key, 0) : 0;
            PlayerPrefs.DeleteKeyPostoponed(key);

            // The stored string decides whether the battle is only opened or completed with the
            // old star count.
            switch (value)
            {
                case PREFS_OPENED:
                    Open();
                    Debug.Log("Battle with id " + Id + " opened due to old preferences");
                    break;
                case PREFS_COMPLETED:
                    CompleteWithStars(completedStatus);
                    Debug.Log("Battle with id " + Id + " completed due to old preferences");
                    break;
                default:
                    // An unknown value returns before the counter and previous-stars keys are read
                    // and before Save runs.
                    return;
            }

            key = KeyStart + Id + "_count";
            int count = PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key, 0) : 0;
            PlayerPrefs.DeleteKeyPostoponed(key);
            // Progress is dereferenced here without a check, so this relies on a record existing
            // after Open or CompleteWithStars.
            Progress.ChangeCounter(GetIndex(), count);

            key = KeyStart + Id + "_prev_completed_status";
            int prevos_completedStatus = PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key, 0) : 0;
            PlayerPrefs.DeleteKeyPostoponed(key);
            Progress.ChangePrevStars(GetIndex(), prevos_completedStatus);

            // Writes all the deletions queued above in one save.
            PlayerPrefs.Save();
        }

        private Reward GetEmptyReward()
        {
            return new Reward(0, 0, 0, 0, new ItemSettings[0], new HeroSettings[0], new TreasureChestSettings[0]);
        }

        #region Implement of interface IInitialization
        void IInitialization.Initialize()
        {
            // The condition holds only after Instance initialization assigns instance and
            // PlayerProgress exists, so the migration always has both.
            Coroutiner.InvokeAfter(() => instance != null && PlayerProgress.Instance != null, OldPrefsRestoreAndDelete);
			
            // These checks only log; IsValid decides whether Instance keeps the battle.
            if (id < 0) Debug.LogWarning("Instance.Battle has invalid id = " + id);
            if (string.IsNullOrEmpty(title)) Debug.LogWarning("Instance.Battle(id = " + id + ").title is null or empty");
            if (player == null) Debug.LogWarning("Instance.Battle(id = " + id + ").player is null");
            if (rewards == null) Debug.LogWarning("Instance.Battle(id = " + id + ").rewards is null");

            if(runesChances != null)
            {
                // Clears every class that has a chance entry from the required mask, whatever the
                // chance value is; bits left set are required classes with no entry.
                var lastMergedMask = mustHaveRunesClassesMerged;
                foreach(var chance in runesChances)
                {
                    lastMergedMask &= ~chance.Class;
                }
                
                if(lastMergedMask != HeroClass.None)
                {
                    // For example, entries only for Warrior and Wizard leave warnings for Berserk,
                    // Ranger and Thief.
                    foreach(var hClass in mustHaveRunesClasses)
                    {
                        if((lastMergedMask & hClass) == hClass)
                        {
                            Debug.LogWarning("Instance.Battle(id = " + id + ").runesChances not enough chance for class: " + hClass);
                        }
                    }
                }
            }

            if (field == null) return;
            // The layout must be exactly Height rows of Width entries; any mismatch discards the
            // whole layout, and RandomField becomes true.
            if (field.Length != FieldSettings.Instance.Height)
            {
                Debug.LogWarning("Instance.Battle(id = " + id + ").field size is not valid");
                field = null;
                return;
            }
            for (int i = 0, len = field.Length; i < len; i++)
            {
                if (field[i] == null || field[i].Length != FieldSettings.Instance.Width)
                {
                    Debug.LogWarning("Instance.Battle(id = " + id + ").field size is not valid");
                    field = null;
                    return;
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Represent description of all battles in one place.
    /// </summary>
    public sealed class Instance : IInitialization
    {
        /// <summary>
        /// Defaults that fail IsValid or mark the limits as unset; -1 limits let any non-negative
        /// amount count as big in the BattleInfo searches.
        /// </summary>
        private int id = -1;
        private string title;
        private string texture;
        private int bigCoinsLimit = -1;
        private int bigGemsLimit = -1;
        /// <summary>
        /// Not read from data; it is assigned elsewhere and can be null, which Complete allows for.
        /// </summary>
        [Ignore] private Area area;
        /// <summary>
        /// After Initialize it holds only non-null, valid battles in their original order, so
        /// battle indexes refer to positions in this filtered array.
        /// </summary>
        private BattleInfo[] battles;

        public Instance() { }

        public bool IsValid { get { return id > -1 && Count > 0 && !string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(texture); } }
        public int Id { get { return id; } }
        public string Title { get { return title; } }
        public int BigCoinsLimit { get { return bigCoinsLimit; } }
        public int BigGemsLimit { get { return bigGemsLimit; } }
        public Area Area { get { return area; } }
        public int Count { get { return battles != null ? battles.Length : 0; } }
        /// <summary>
        /// The instance counts as open when its first battle is open.
        /// </summary>
        public bool IsOpened { get { return Count > 0 && battles[0].IsOpened; } }
        public bool IsCompleted { get { return Count > 0 && AreAllBattlesCompleted(); } }
        /// <summary>
        /// The squad of the instance's last battle.
        /// </summary>
        public HeroProgress[] Bosses { get { return Count > 0 ? battles[Count - 1].Player.Heroes : new HeroProgress[0]; } }

        public BattleInfo GetBattleInfo(int index)
        {
            // Out-of-range indexes log a warning and return null; GetNextBattle relies on this at
            // the end of the array.
            if (index >= 0 && index < Count)
                return battles[index];
            Debug.LogWarning("Instance(id = " + id + ").GetBattleInfo(" + index + ") - index is not valid! Count of battles in instance = " + Count);
            return null;
        }

        public int GetBattleIndexById(int battleId)
        {
            // Linear scan by id; returns -1 when no battle matches.
            for (int i = 0; i < battles.Length; i++)
            {
                if (battles[i] != null && battles[i].Id == battleId)
                {
                    return i;
                }
            }
            return -1;
        }

        #region Implement of interface IInitialization
        void IInitialization.Initialize()
        {
            if (string.IsNullOrEmpty(title)) Debug.LogWarning("Instance(id = " + id + ").title is null or empty");
            if (string.IsNullOrEmpty(texture)) Debug.LogWarning("Instance(id = " + id + ").texture is null or empty");
            
            // On an empty or missing array it returns before filtering, so battles stays as it
            // was.
            if (battles == null || battles.Length < 1)
            {
                Debug.LogWarning("Instance(id = " + id + ").battles is empty");
                return;
            }
            
            var infoList = new List<BattleInfo>();
            for (int i = 0, len = battles.Length; i < len; i++)
            {
                if (battles[i] == null)
                {
                    Debug.LogWarning("Instance(id = " + id + ").battles[" + i + "] is null");
                    continue;
                }
                
                if (battles[i].IsValid)
                {
                    // Sets the battle's back reference by the field name "instance", so the string
                    // must match the private field in BattleInfo. It is set before the array is
                    // replaced, so every battle that is kept has it.
                    battles[i].SetFieldValue("instance", this);
                    infoList.Add(battles[i]);
                }
                else Debug.LogWarning("Instance(id = " + id + ").battles[" + i + "] has invalid settings");
            }
            // Null and invalid battles are dropped here, which shifts the indexes of later
            // battles.
            battles = infoList.ToArray();
        }

        #endregion
       
        public BattleInfo GetFirstBattleInfo()
        {
            BattleInfo battleInfo = null;
            // The empty-bodied loop fetches in its increment clause: on the first pass it loads
            // battles[0] and stops. It returns battles[0], or null when Count is 0.
            for (int i = 0; i < Count && battleInfo == null; battleInfo = GetBattleInfo(i), ++i) { }
            return battleInfo;
        }

        public BattleInfo[] GetBattles()
        {
            return battles;
        }

        public BattleInfo GetNextBattle(BattleInfo currentBattleInfo)
        {
            BattleInfo nextBattleInfo = null;
            int battleIndex = 0;
            // The search matches by Id, not by reference.
            for (battleIndex = 0; battleIndex < Count; ++battleIndex)
            {
                nextBattleInfo = GetBattleInfo(battleIndex);
                if (nextBattleInfo != null && nextBattleInfo.Id == currentBattleInfo.Id)
                    break;
            }

            // If the current battle is last, or is not found (the loop ends at Count),
            // GetBattleInfo(Count) logs a warning and returns null.
            if (nextBattleInfo != null)
                nextBattleInfo = GetBattleInfo(battleIndex + 1);
            return nextBattleInfo;
        }

        public bool AreAllBattlesCompleted()
        {
            // A battle counts as completed with at least one star. Zero battles would give true,
            // which IsCompleted excludes with its Count check.
            var count = 0;
            for (int i = 0; i < Count; i++)
            {
                var battle = GetBattleInfo(i);
                if (battle.Stars > 0) count++;
            }
            return count == Count;
        }

        public void OpenFirstBattle()
        {
            // Opening goes through BattleInfo.Open, which creates the instance's progress record
            // if none exists.
            if (Count > 0) battles[0].Open();
            OldPrefsDelete();
        }


        private void OldPrefsDelete()
        {
            // Deletes the legacy per-instance key "inst_<id>" if it is present and saves straight
            // away.
            foreach (var key in new[] { "inst_" + Id }.Where(PlayerPrefs.HasKey))
            {
                PlayerPrefs.DeleteKeyPostoponed(key);
                PlayerPrefs.Save();
            }
        }

        public void Complete(BattleInfo info, int turnsCount)
        {
            // Nothing happens for a null battle or an empty instance.
            if (info == null || Count <= 0) return;

            for (int i = 0, len = Count; i < len; ++i)
            {
                if (battles[i].Id == info.Id)
                {
                    // Complete and Open are invoked by their name strings; renaming those
                    // BattleInfo methods requires changing these strings too.
                    battles[i].ExecuteMethod("Complete", turnsCount);
                    // The last battle has no next battle to open.
                    if (i < len - 1)
                    {
                        battles[i + 1].ExecuteMethod("Open");
                    }

                    // Runs on every completion, so the area re-checks its own completion each
                    // time.
                    if (area != null)
                        area.TryToComplete();

                    break;
                }
            }
        }

        public void CompleteAll(int stars)
        {
            // Records the given star count only for battles with no completed record; battles that
            // are already completed keep their stars.
            foreach (var battle in battles)
            {
                if (!PlayerProgress.Instance.IsInstanceBattleComplete(Id, GetBattleIndexById(battle.Id)))
                    PlayerProgress.Instance.AddBattle(Id, GetBattleIndexById(battle.Id), stars);
            }
        }
    }

    /// <summary>
    /// Used for store and manage of instances with battles
    /// </summary>
    public sealed class InstancesSystem : SystemPvE<InstancesSystem, Instance>
    {
        /// <summary>
        /// Set by Start and not cleared anywhere in this class.
        /// </summary>
        private BattleInfo currentBattleInfo;

        public BattleInfo CurrentBattleInfo { get { return currentBattleInfo; } }

        public void Start(BattleInfo battleInfo)
        {
            currentBattleInfo = battleInfo;
        }
    }

    public class RuneBattleChance
    {
        /// <summary>
        /// Chance defaults to 1 when not assigned. BattleInfo.Initialize checks only which classes
        /// appear, not their chance values.
        /// </summary>
        public const int DEFAULT_CHANCE = 1;

        private HeroClass @class;
        private int chance = DEFAULT_CHANCE;

        public HeroClass Class { get { return @class; } }
        public int Chance { get { return chance; } }
    }

    public sealed class ReforgeData
    {
        public ItemProgress itemToReforge;
        public ItemProgress reforgedItem;

        public bool isItemBeingReforged;
        public bool isReforgeComplete;
        public bool isReforgeOk;
        public bool isReforgeProfileOk;
    }

    public sealed class Reward : IInitialization
    {
        /// <summary>
        /// Filled one index at a time by the FetchLocal methods; each array is allocated on first
        /// use.
        /// </summary>
        [Ignore] private ItemProgress[] localItems;
        [Ignore] private HeroProgress[] localHeroes;
        [Ignore] private TreasureChest[] localChests;

        private ItemSettings[] items;
        private HeroSettings[] heroes;
        private TreasureChestSettings[] chests;

        /// <summary>
        /// Defaults of -1; Initialize raises negative soft and hard to 0 but leaves glory and
        /// maxTurns as they are. A MaxTurns of -1 is never reached by a turn count of 0 or more.
        /// </summary>
        private int maxTurns = -1;
        private int glory = -1;
        private int soft = -1;
        private int hard = -1;
        
        public Reward(int softCurrency, int glory, int maxTurns, int hardCurrency,
            ItemSettings[] items, HeroSettings[] heroes, TreasureChestSettings[] chests)
        {
            this.soft = softCurrency;
            this.hard = hardCurrency;
            this.glory = glory;
            this.maxTurns = maxTurns;

            this.items = items;
            this.heroes = heroes;
            this.chests = chests;
            (this as IInitialization).Initialize();
        }

        private Reward() { }

        /// <summary>
        /// Depends on the arrays being non-null, which Initialize ensures.
        /// </summary>
        public bool IsEmpty { get { return !(glory > 0 || soft > 0 || items.Length > 0 || heroes.Length > 0 || chests.Length > 0 || hard > 0); } }

        public Reward Clone()
        {
            // Array.Clone copies the arrays shallowly, so the settings objects are shared; the
            // local arrays are not copied.
            return new Reward(
                this.soft,
                this.glory,
                this.maxTurns,
                this.hard,
                this.items.Clone() as ItemSettings[],
                this.heroes.Clone() as HeroSettings[],
                this.chests.Clone() as TreasureChestSettings[]);
        }

        public int Gold { get { return soft; } }
        public int Diamond { get { return hard; } }
        public int Glory { get { return glory; } }
        public ItemSettings[] Items { get { return items; } }
        public ItemProgress[] ItemsLocal { get { return localItems; } }
        public HeroSettings[] Heroes { get { return heroes; } }
        /// <summary>
        /// Converts each configured hero to the player's current rarity variant and builds a new
        /// array on each access.
        /// </summary>
        public HeroSettings[] HeroesConverted { get { return heroes.Select(h => PlayerProgress.Instance.GetCurrentRarityHeroSettings(h)).ToArray(); } }
        public HeroProgress[] HeroesLocal { get { return localHeroes; } }
        public TreasureChestSettings[] TreasureChests { get { return chests; } }
        public TreasureChest[] TreasureChestsLocal { get { return localChests; } }
        public int MaxTurns { get { return maxTurns; } }

        public void FetchLocalItem(int index, ItemProgress itemInfo)
        {
            if (items == null) return;
            // Sized to match items on first use; indexes outside that size are ignored.
            if (localItems == null)
                localItems = new ItemProgress[items.Length];
            if (index >= 0 && index < localItems.Length)
                localItems[index] = itemInfo;
        }

        public void FetchLocalHero(int index, HeroProgress heroInfo)
        {
            if (heroes == null) return;
            // Sized to match heroes on first use; indexes outside that size are ignored.
            if (localHeroes == null)
                localHeroes = new HeroProgress[heroes.Length];
            if (index >= 0 && index < localHeroes.Length)
                localHeroes[index] = heroInfo;
        }

        public void FetchLocalChest(int index, TreasureChest chestInfo)
        {
            if (heroes == null) return;
            // Sized to match chests on first use; indexes outside that size are ignored.
            if (localChests == null)
                localChests = new TreasureChest[chests.Length];
            if (index >= 0 && index < localChests.Length)
                localChests[index] = chestInfo;
        }

        void IInitialization.Initialize()
        {
            // Negative currencies are logged and set to 0; null array entries are only logged,
            // while a null array is replaced with an empty one.
            if (soft < 0)
            {
                Debug.LogWarning("Reward has invalid value for softCurrency = " + soft);
                soft = 0;
            }
            if (hard < 0)
            {
                Debug.LogWarning("Reward has invalid value for hardCurrency = " + hard);
                hard = 0;
            }
            if (items != null)
            {
                for (int i = 0, len = items.Length; i < len; i++)
                {
                    if (items[i] == null)
                        Debug.LogWarning("Reward.items[" + i + "] is null");
                }
            }
            else items = new ItemSettings[0];
            if (heroes != null)
            {
                for (int i = 0, len = heroes.Length; i < len; i++)
                {
                    if (heroes[i] == null)
                        Debug.LogWarning("Reward.heroes[" + i + "] is null");
                }
            }
            else heroes = new HeroSettings[0];
            if (chests != null)
            {
                for (int i = 0, len = chests.Length; i < len; i++)
                {
                    if (chests[i] == null)
                        Debug.LogWarning("Reward.chests[" + i + "] is null");
                }
            }
            else chests = new TreasureChestSettings[0];
        }

        public override string ToString()
        {
            string reward = string.Empty;
            // The id lists are comma-joined; for example, items with ids 4 and 7 show as "4,7".
            reward = string.Format("Reward: glory: {0}, gold: {1}, diamond: {2}, items: {3}, heroes: {4}, chests: {5}", glory, Gold, Diamond, 
                string.Join(",", items.Select(x=>x.Id.ToString()).ToArray()),
                string.Join(",", heroes.Select(x=>x.Id.ToString()).ToArray()),
                string.Join(",", chests.Select(x=>x.Id.ToString()).ToArray()));
            return reward;
        }
    }
}
