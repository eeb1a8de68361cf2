/*
 * Holds the local player's profile: currencies, lives, glory and grade, winstreak, heroes and hero
 * sets, inventory, instance battle progress, unlocked activities and store purchase handling.
 * Gold, diamonds and lives are each stored twice, in a plain field and in a SecureInt, and reads,
 * saves and every access through Instance reset the plain copy from the secure one. Rewards,
 * purchases and level-ups flow through TakeReward, the Glory and Grade setters and
 * AddHeroInternal, and most paths that change data end in Save, which hands the whole object to
 * Manager.SaveProfile. One object is registered as Instance; its winstreak step and end time are
 * mirrored into static fields that the Instance getter copies back on every read. Hero ids are
 * mapped through GetCurrentRarityHeroId, so any rarity in a hero's upgrade chain resolves to the
 * one the player owns.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Game.Settings;
using Game.Common;
using GameEvent;
using Match3.Game.Interfaces;
using InApps;

namespace Local
{

    /// <summary>
    /// Besides being a singleton behaviour, it is the base owner for formulas (BaseObject returns
    /// the PlayerSettings), is set up through IInitialization, and receives store purchase results
    /// once it is assigned to Instance.
    /// </summary>
    public sealed class PlayerProgress : SingletonBehaviour<PlayerProgress>,
        IBaseOwner, IInitialization, InApps.IStoreBuyableActivity
    {
        // ================
        // Types
        // -----------------------------------------------------------
        public sealed class SerializableDateTime
        {
            private SerializableDateTime() { }

            /// <summary>
            /// Rebuilds a DateTime from the stored parts and always labels it Utc. A null reference
            /// is not handled here, so callers such as WinstreakDuration and UpdateLifesTimer test
            /// for null before converting.
            /// </summary>
            public static implicit operator DateTime(SerializableDateTime date)
            {
                return new DateTime(date.year, date.month, date.day, date.hour, date.minute, date.second, date.millisecond, DateTimeKind.Utc);
            }

            /// <summary>
            /// Copies the calendar fields down to milliseconds. DateTime.Kind is not stored, so a
            /// local time comes back labelled Utc with the same clock digits, and ticks below a
            /// millisecond are dropped.
            /// </summary>
            public static implicit operator SerializableDateTime(DateTime date)
            {
                return new SerializableDateTime
                {
                    year = date.Year,
                    month = date.Month,
                    day = date.Day,
                    hour = date.Hour,
                    minute = date.Minute,
                    second = date.Second,
                    millisecond = date.Millisecond
                };
            }

            /// <summary>
            /// Plain integer parts stored in place of a DateTime; with the constructor private, the
            /// implicit conversion from DateTime is the only way to create one in code.
            /// </summary>
            private int
                year,
                month,
                day,
                hour,
                minute,
                second,
                millisecond;
        }

        /// <summary>
        /// Tracks which game activities are unlocked, as a bool array indexed by the Activity
        /// values. Every setter and OpenAll persist at once through StaticSave, which saves the
        /// profile held by PlayerProgress.Instance rather than any particular owner.
        /// </summary>
        public sealed class GameActivities
        {
            /// <summary>
            /// The numeric values double as indexes into unlocked, so reordering or renumbering
            /// them changes which stored flag each activity reads.
            /// </summary>
            public enum Activity
            {
                PlayerInfo = 0,
                Bank = 1,
                Inventory = 2,
                Heroes = 3,
                Portal = 4,
                PvE = 5,
                PvP = 6
            }

            /// <summary>
            /// Defaults for a new profile. A deserialized array may be shorter or longer than the
            /// enum, which Get and Set tolerate through their bounds checks.
            /// </summary>
            private bool[] unlocked =
                new[]
                {
                    true,   // PlayerInfo
                    true,   // Bank
                    false,  // Inventory
                    false,  // Heroes
                    false,  // Portal
                    true,   // PvE
					false,  // PvP
				};

            public GameActivities()
            { }

            /// <summary>
            /// Same lookup as the named properties; a missing array or an index outside it reads as
            /// locked.
            /// </summary>
            public bool IsUnlocked(Activity activity)
            {
                return Get(activity);
            }

            /// <summary>
            /// Persists right away, because Set always calls Save.
            /// </summary>
            public void Unlock(Activity activity)
            {
                Set(activity, true);
            }

            public bool PlayerInfo
            {
                get { return Get(Activity.PlayerInfo); }
                set { Set(Activity.PlayerInfo, value); }
            }

            public bool Bank
            {
                get { return Get(Activity.Bank); }
                set { Set(Activity.Bank, value); }
            }

            public bool PvE
            {
                get { return Get(Activity.PvE); }
                set { Set(Activity.PvE, value); }
            }

            public bool Inventory
            {
                get { return Get(Activity.Inventory); }
                set { Set(Activity.Inventory, value); }
            }

            public bool Portal
            {
                get { return Get(Activity.Portal); }
                set { Set(Activity.Portal, value); }
            }

            public bool HeroesCollection
            {
                get { return Get(Activity.Heroes); }
                set { Set(Activity.Heroes, value); }
            }

            public bool PvP
            {
                get { return Get(Activity.PvP); }
                set { Set(Activity.PvP, value); }
            }

            /// <summary>
            /// True only for a non-null array with every flag set; an empty array counts as all
            /// unlocked.
            /// </summary>
            public bool All
            {
                get { return unlocked != null && unlocked.All((u) => u); }
            }

            /// <summary>
            /// Unions another set of flags into this one: a flag is true if either side has it.
            /// Only the shared prefix is merged, so with lengths 7 and 5 the last two local flags
            /// stay as they are. With no local array, a fresh one of the other's length is created
            /// and ends up as a copy of it. Unlike the setters, Merge does not save.
            /// </summary>
            public void Merge(GameActivities info)
            {
                if (info == null || info.unlocked == null) { return; }

                if (unlocked == null)
                {
                    unlocked = new bool[info.unlocked.Length];
                }

                for (int i = 0, count = Mathf.Min(unlocked.Length, info.unlocked.Length); i < count; i++)
                {
                    unlocked[i] = unlocked[i] || info.unlocked[i];
                }
            }

            /// <summary>
            /// Unlocks every stored flag and saves; with no array it returns without saving.
            /// </summary>
            public void OpenAll()
            {
                if (unlocked == null) { return; }

                for (int i = 0, count = unlocked.Length; i < count; i++)
                {
                    unlocked[i] = true;
                }

                Save();
            }

            /// <summary>
            /// Bounds-checked read: a null array, an index past the end or a negative value all
            /// give false instead of throwing.
            /// </summary>
            private bool Get(Activity acitivity)
            {
                return
                       unlocked != null
                    && unlocked.Length > (int)acitivity
                    && (int)acitivity > -1
                    && unlocked[(int)acitivity];
            }

            /// <summary>
            /// Writes only when the index lies inside the array, but Save runs either way, so an
            /// out-of-range activity still triggers a profile save.
            /// </summary>
            private void Set(Activity acitivity, bool value)
            {
                if (
                       unlocked != null
                    && unlocked.Length > (int)acitivity
                    && (int)acitivity > -1
                   )
                {
                    unlocked[(int)acitivity] = value;
                }
                Save();
            }

            private void Save()
            { StaticSave(); }
        }

        /// <summary>
        /// Star progress for one instance: an id and an array of Battle records indexed by battle
        /// number, grown on demand by AddBattle.
        /// </summary>
        public sealed class InstanceProgress
        {
            /// <summary>
            /// Per-battle record: best star count, the star count before the last change, how many
            /// times the battle was replayed through AddBattle, and whether its chest was taken.
            /// </summary>
            public class Battle
            {
                private int stars;
                private int counter;
                private int prevStars;
                private bool chestTaken;

                /// <summary>
                /// Stars only rise through this setter: the current value is first copied into
                /// PrevStars, then replaced only if the new value is higher. Example: with 2 stars,
                /// setting 1 leaves stars 2 and PrevStars 2; setting 3 then gives stars 3 and
                /// PrevStars 2.
                /// </summary>
                public int Stars
                {
                    get { return stars; }
                    set
                    {
                        if (stars < 0 || stars > 3) { return; }
                        PrevStars = stars;
                        if (value > stars) {
                            stars = value;
                        }
                    }
                }

                public int PrevStars
                {
                    get{ return prevStars; }
                    set{ prevStars = value;}
                }

                public int Counter
                {
                    get { return counter; }
                    set { counter = value; }
                }

                public bool ChestTaken
                {
                    get { return chestTaken; }
                    set { chestTaken = value; }
                }

            	/// <summary>
            	/// Unlike the Stars setter, writes both values directly, so it can lower the count
            	/// and leaves PrevStars equal to stars.
            	/// </summary>
            	public void UpdateStars(int newStars)
            	{
            		stars = newStars;
            		prevStars = newStars;
				}

                public override string ToString()
                {
                    return "stars: " + stars
                        + ", prevStars: " + prevStars
                        + ", counter: " + counter
                        + ", reward taken: " + chestTaken;
                }
            }

            // --------------------------------

            public InstanceProgress()
            { }

            private bool areaRewardTaken = false;

            public bool AreaRewardTaken
            {
                get { return areaRewardTaken; }
                set { areaRewardTaken = value; }
            }

            /// <summary>
            /// Id stays -1 until assigned; PlayerProgress.AddBattle sets it right after creating an
            /// instance.
            /// </summary>
            public void SetId(int instanceId)
            { id = instanceId; }
            public int Id { get { return id; } }
            /// <summary>
            /// Returns the live array, not a copy, so changes made by callers change stored
            /// progress.
            /// </summary>
            public Battle[] GetBattles()
            { return battles; }
            /// <summary>
            /// Counts battles with at least one star; battles created as padding by AddBattle have
            /// 0 stars and are not counted.
            /// </summary>
            public int CompletedBattlesCount
            {
                get { return battles.Count((battle) => battle.Stars > 0); }
            }
            /// <summary>
            /// Valid indexes run from 0 to battles.Length - 1; each per-battle accessor below
            /// checks this first and returns 0, false or null, or does nothing, when it fails.
            /// </summary>
            public bool HasBattle(int battleIndex)
            {
                return battleIndex > -1 && battleIndex < battles.Length;
            }
            public int GetStars(int battleIndex)
            { return HasBattle(battleIndex) ? battles[battleIndex].Stars : 0; }

            public bool WasChestTaken(int battleIndex)
            {
                return HasBattle(battleIndex) && battles[battleIndex].ChestTaken;
            }

            public Battle GetBattle(int battleIndex)
            { return HasBattle(battleIndex) ? battles[battleIndex] : null; }

            /// <summary>
            /// For a new index the array grows to battleIndex + 1, gaps before it get 0-star
            /// battles and the new last slot gets the given stars. Example: length 2 and
            /// AddBattle(4, 3) resize to 5, slots 2 and 3 get 0 stars and slot 4 gets 3. For a
            /// known index the Stars setter keeps the best result and Counter counts the replay.
            /// </summary>
            public void AddBattle(int battleIndex, int stars)
            {
                if (!HasBattle(battleIndex))
                {
                    int oldSize = battles.Length;
                    Array.Resize(ref battles, battleIndex + 1);
                    // The bound stops before the last slot, which is filled below with the real
                    // star count.
                    for (int i = oldSize, battlesCount = battles.Length - 1; i < battlesCount; i++)
                    {
                        battles[i] = new Battle() { Stars = 0 };
                    }
                    battles[battles.Length - 1] = new Battle() { Stars = stars };
                }
                else
                {
                    battles[battleIndex].Stars = stars;
                    battles[battleIndex].Counter++;
                }
            }

            /// <summary>
            /// Refuses to lower stars and reports false; an equal or higher value goes through the
            /// Stars setter, which also records PrevStars.
            /// </summary>
            public bool ChangeStars(int battleIndex, int stars)
            {
                if (!HasBattle(battleIndex))
                { return false; }
                if (battles[battleIndex].Stars > stars)
                { return false; }
                battles[battleIndex].Stars = stars;
                return true;
            }

            /// <summary>
            /// Overwrites the replay count directly, with no range check on the value.
            /// </summary>
            public void ChangeCounter(int battleIndex, int counter)
            {
                if (!HasBattle(battleIndex))
                { return; }
                battles[battleIndex].Counter = counter;
            }

            /// <summary>
            /// Sets the previous-stars value directly, bypassing the Stars setter.
            /// </summary>
            public void ChangePrevStars(int battleIndex, int prevStars)
            {
                if (!HasBattle(battleIndex))
                { return; }
                battles[battleIndex].PrevStars = prevStars;
            }

			/// <summary>
			/// Forwards to Battle.UpdateStars, which may lower stars and sets PrevStars to the same
			/// value.
			/// </summary>
			public void UpdateStars(int battleIndex, int stars)
            {
                if (!HasBattle(battleIndex))
                { return; }
                battles[battleIndex].UpdateStars(stars);
			}

            /// <summary>
            /// Passing false marks the chest as not taken again.
            /// </summary>
            public void TakeReward(int battleIndex, bool take = true)
            {
                if (!HasBattle(battleIndex))
                { return; }
                battles[battleIndex].ChestTaken = take;
            }

            /// <summary>
            /// Debug text: a header line followed by one line per battle built from
            /// Battle.ToString.
            /// </summary>
            public override string ToString()
            {
                string info = "Instance: " + Id + ", battles: " + battles.Length;
                for (int i = 0; i < battles.Length; i++)
				{
					info += "\nBattle #" + i + ": " + battles[i];
				}

                return info;
            }

            private int id = -1;
            private Battle[] battles = new Battle[] { };
        }

        /// <summary>
        /// A hero set as used at runtime. Heroes starts as a copy of the configured list, so
        /// UpdateSetOfHeroes can swap ids for the owned rarity without changing the settings
        /// object.
        /// </summary>
        public sealed class SetOfHeroes
        {
            public List<int> Heroes;

            public SetOfHeroesSettings settings;

            public SetOfHeroes(List<int> heroes, SetOfHeroesSettings set)
            {
                Heroes = new List<int>(heroes);
                settings = set;
            }
        }

        // ================================
        // Fields
        // =======================
        [Ignore]
        private PlayerSettings settings;
        /// <summary>
        /// Glory gathered inside the current grade; the Glory setter subtracts each grade's target
        /// from it as grades are gained.
        /// </summary>
        private int glory;
        /// <summary>
        /// Index into settings.Rank; the Grade setter keeps it below Rank.Length.
        /// </summary>
        private int currentGrade;
        /// <summary>
        /// Changed only by GradesCollected, which folds it into currentGrade and sets it to 0; the
        /// Rank setter itself only logs.
        /// </summary>
        private int currentRank;
        private double playedTime;
        private bool cloudSaveEnabled;
        /// <summary>
        /// Playing time stored before loadedTime; TotalPlayingTime adds the time elapsed since this
        /// object was created.
        /// </summary>
        [Ignore]
        private TimeSpan playingTime;
        /// <summary>
        /// Added to gold and zeroed during Initialize, so any value loaded here ends up in gold.
        /// </summary>
        private int softValuta;
        /// <summary>
        /// Plain copies of gold, diamonds and lives; goldSecure, diamondSecure and lifesSecure hold
        /// the values these are reset to on each check.
        /// </summary>
        private int gold;
        private int diamond;
        /// <summary>
        /// Accumulated by the TransactionID setter and wrapped to 0 by the getter once it reaches
        /// 50.
        /// </summary>
        private int transactionID;
        /// <summary>
        /// Start of the current life regeneration interval, or null when lives are full or no timer
        /// is running.
        /// </summary>
        private SerializableDateTime lifesTimerStarted;
        /// <summary>
        /// These three only rise, through setters that keep the larger value.
        /// </summary>
        private int winCount;
        private int pvpCount;
        private int maxWinStreak;
        /// <summary>
        /// Flags of event attempts bought and not yet cleared.
        /// </summary>
        private EventAttemptStatus eventsAttemptsStatus;
        private InventoryProgress inventory;
        private SquadProgress squad;
        [GenericCollection(typeof(HeroProgress))]
        private HashSet<HeroProgress> allHeroes;
        [Ignore]
        private HashSet<SetOfHeroes> setsOfHeroes;
        private Tutorial tutorial;
        /// <summary>
        /// Next id for a new ItemProgress; TakeReward, purchases and Initialize each take the
        /// current value and increment it.
        /// </summary>
        private long itemCounter;
        [Ignore]
        public bool SlotJustOpened;
        private const float NET_TIME_OUT = 15f;
        /// <summary>
        /// Format of the PlayerPrefs key that marks a non-consumable bank item as bought; {0} is
        /// the product id.
        /// </summary>
        private const string BANK_ITEM_PREF_PATTERN = "Base.BankItemSettings.Consumed_{0}";
        /// <summary>
        /// Ids of events whose reward has been received; being a set, marking an event twice
        /// changes nothing.
        /// </summary>
        [GenericCollection(typeof(int))]
        private HashSet<int> eventsWithReceivedRewards;
        [Ignore]
        private ReforgeData reforgeData;
        [Ignore]
        private BuyInventoryData buyInventoryData;
        /// <summary>
        /// Created lazily by the Check methods when null, then kept in step by every setter.
        /// </summary>
        [Ignore]
        private SecureInt goldSecure;
        [Ignore]
        private SecureInt diamondSecure;
        [Ignore]
        private SecureInt lifesSecure;
        /// <summary>
        /// Static mirrors of the registered instance's winstreak step and previous step; being
        /// static, WinstreakPreviousStep is shared by every PlayerProgress object.
        /// </summary>
        [Ignore]
        private static int localPlayerWinstreakStep;
        [Ignore]
        private static int localPlayerWinstreakPreviousStep;
        /// <summary>
        /// Backing field of Instance.
        /// </summary>
        [Ignore]
        private static PlayerProgress hackInstance;
        /// <summary>
        /// Unlocked activities; restored from PlayerPrefs by the default constructor and created in
        /// Initialize if still null.
        /// </summary>
        public GameActivities Info;
        /// <summary>
        /// While false, SetSomeTutorialTriggers sets its tutorial triggers.
        /// </summary>
        public static bool IsRealPurchase;
        /// <summary>
        /// Portal in progress between TryUsingPortal and ApprovePortalUsage.
        /// </summary>
        [Ignore]
        private Portal openedPortal;
        /// <summary>
        /// Daily bonus in progress between TryUsingDailyBonus and ApproveDailyBonusUsage.
        /// </summary>
        private DailyBonus openedDailyBonus;
        /// <summary>
        /// Moment this object was created; the base for TotalPlayingTime.
        /// </summary>
        [Ignore]
        private DateTime loadedTime = DateTime.UtcNow;
        /// <summary>
        /// Copied from the static DailyBonusTime when the object is created.
        /// </summary>
        [Ignore]
        private long dailyBonusTime = DailyBonusTime;
        private string name = "Player";
        private int lifes = 3;
        private SerializableDateTime beginningDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private DateTime firstDateTime = new DateTime(1980, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Count at which passive regeneration stops; reset to settings.MaxLifes in Initialize and
        /// clamped to 0..MaxLifes by LifesTimerLimit.
        /// </summary>
        [Ignore]
        private int timerMaxLifes = 5;
        [Ignore]
        private Fraction fraction = Fraction.Imperian;
        /// <summary>
        /// Grown one element at a time by AddBattle and searched linearly by id.
        /// </summary>
        private InstanceProgress[] instances = new InstanceProgress[0];

        // =======================
        public PlayerProgress()
        {
            // Settings come from the PlayerSettings singleton, which must exist before a profile
            // is built; targets, titles and life limits all read it.
            settings = SingletonBehaviour<PlayerSettings>.Instance;
            // Restores activity flags from PlayerPrefs; Initialize keeps them unless Info is null.
            GameActivitiesSettingsRestore();
        }

        /// <summary>
        /// Builds a profile from explicit values, then runs the same initialization as a loaded
        /// profile; fields not listed keep their defaults.
        /// </summary>
        public PlayerProgress(int glory
            , int grade
            , int rank, int gold, int diamond, int transactionID
            , string name
            , SquadProgress squad
            , InventoryProgress inventory
            , HashSet<HeroProgress> allHeroes
            , HashSet<int> eventsWithReceivedRewards
            , int lifes, SerializableDateTime lifesTimerStarted
            , SerializableDateTime beginningDateTime
            , int winstreakStep, long winstreakTimer)
            : this()
        {
            this.glory = glory;
            this.currentGrade = grade;
            this.currentRank = rank;
            this.gold = gold;
            this.diamond = diamond;
            this.transactionID = transactionID;
            this.name = name;
            this.squad = squad;
            this.inventory = inventory;
            this.allHeroes = allHeroes;
            this.eventsWithReceivedRewards = eventsWithReceivedRewards;
            this.lifes = lifes;
            this.lifesTimerStarted = lifesTimerStarted;
            this.beginningDateTime = beginningDateTime;

            // Runs before Initialize; the static winstreak mirrors are updated only if this object
            // is already Instance.
            ActualizeWinstreak(winstreakTimer, winstreakStep);

            (this as IInitialization).Initialize();
        }

        //-------------------------------------
        public EventAttemptStatus EventsAttemptsStatus
        {
            // Read-only here; changed through AddEventAttempt and ClearAttemptBoughtForEvent.
            get { return eventsAttemptsStatus; }
        }
        // =======================
        public class PlayerLevelUpInfo
        {
            /// <summary>
            /// Before and after snapshot of a glory change: the previous values come from arguments
            /// and the current ones are read from player at construction, so it describes the
            /// result only when built after the change is applied.
            /// </summary>
            private PlayerLevelUpInfo() { }
            public PlayerLevelUpInfo(int receivedGlory
                , int previousGlory, int previousTargetGlory
                , int previousGrade, int previousTargetGrade
                , int previousRank
                , int previousSquadSize
                , PlayerProgress player)
            {
                ReceivedGlory = receivedGlory;

                PreviousGlory = previousGlory;
                PreviousTargetGlory = previousTargetGlory;

                PreviousGrade = previousGrade;
                PreviousTargetGrade = previousTargetGrade;

                PreviousRank = previousRank;

                PreviousSquadSize = previousSquadSize;

                TargetGlory = player.TargetGlory;

                Grade = player.Grade;
                TargetGrade = player.TargetGrade;

                Rank = player.Rank;

                // Counts squad slots, including empty ones.
                SquadSize = player.Squad.Heroes.Length;
            }

            public int ReceivedGlory { get; private set; }

            public int PreviousGlory { get; private set; }
            public int PreviousTargetGlory { get; private set; }

            public int PreviousGrade { get; private set; }
            public int PreviousTargetGrade { get; private set; }

            public int PreviousRank { get; private set; }

            public int PreviousSquadSize { get; private set; }

            public int TargetGlory { get; private set; }

            public int Grade { get; private set; }
            public int TargetGrade { get; private set; }

            public int Rank { get; private set; }
            public int SquadSize { get; private set; }
        }

        // =======================
        [Flags]
        public enum EventAttemptStatus
        {
            /// <summary>
            /// Flags combine: InApp | Ads is 3, meaning both attempt sources were used.
            /// </summary>
            None    = 0,
            InApp   = 1,
            Ads     = 2
        }

        // =====================
        // Methods
        // =======================
        public SquadProgress Squad { get { return squad; } }

        // =======================
        public Tutorial Tutorial
        {
            get
            {
                // Created on first access, so a profile loaded without tutorial data gets a fresh
                // one.
                return tutorial ?? (tutorial = new Tutorial());
            }
        }

        //-----------------------------------
        public HashSet<HeroProgress> AllHeroes
        {
            get { return allHeroes; }
        }

        /// <summary>
        /// Lazily yields the non-null squad heroes first, then non-null heroes from AllHeroes; each
        /// enumeration reads the current collections, and squad must not be null.
        /// </summary>
        public IEnumerable<HeroProgress> HeroesInSquadAndCollection
        {
            get
            {
                foreach (HeroProgress hero in squad.Heroes.Where(hero => hero != null))
                {
                    yield return hero;
                }

                foreach (HeroProgress hero in AllHeroes.Where(hero => hero != null))
                {
                    yield return hero;
                }
            }
        }

        /// <summary>
        /// Only heroes with an EarnType other than None are considered; First throws
        /// InvalidOperationException when none has the id.
        /// </summary>
        public HeroSettings GetHeroSettings(int id)
        {
            HeroSettings[] heroesWithSameId = MultitonBehaviour<object, HeroSettings>.AllInstances.Where(
                hero => hero.EarnType != EarnType.None && hero.Id == id
            ).ToArray();

            return heroesWithSameId.First();
        }

        // =======================
        public InventoryProgress Inventory { get { return inventory; } }

        // =======================
        public bool CanAddGlory { get { return Grade < TargetGrade; } }

        // =======================
        object IBaseOwner.BaseObject { get { return settings; } }

        // =======================
        public int GradesCollected
        {
            // At rank 0 this just returns Grade. Otherwise it converts rank into grades and
            // changes state: for each lower rank i, currentRank is set to i for a moment so
            // FormulaGrade, which receives this object, gives that rank's grade count (at least
            // 1), and the current grade is added last. Example: rank 2, grade 3 and formula values
            // 5 and 7 give 15; rank becomes 0, grade 15, and squad slots are then updated.
            get
            {
                if (Rank == 0)
                {
                    return Grade;
                }

                // Local total of grades; it hides the glory field inside this getter.
                int glory = 0;
                int rank = currentRank;

                for (var i = 0; i <= rank; i++)
                {
                    if(i >= rank)
                    {
                        glory += currentGrade;
                    }
                    else
                    {
                        currentRank = i;
                        Formula f = FormulaManager.GetFormula(settings.FormulaGrade, null, null, null, this, null);
                        int val = Mathf.Max(1, (int)f.Value);
                        glory += val;
                        // Restored after each evaluation, so only the assignments after the loop
                        // leave it changed.
                        currentRank = rank;
                    }
                }
                currentRank = 0;
                currentGrade = glory;

                Debug.Log("Old rank: " + rank + ". New rank: " + Rank + ". New grade: " + Grade);

                // Check slots for new grade
                UpdateSlotsForGrades();

                return Grade;
            }
        }

        /// <summary>
        /// Opens squad slots owed for grades reached: one base slot plus the SquadSlots rewards of
        /// Rank[0] to Rank[Grade], capped at MaxSquadSize. Example: grade 3 with one slot at grades
        /// 1 and 3 gives 3; with 2 open and a maximum of 5, min(1, 3) = 1 slot opens. It never
        /// removes slots, and Grade must be a valid index into Rank.
        /// </summary>
        private void UpdateSlotsForGrades()
        {
            if (SingletonBehaviour<PlayerSettings>.Instance.Rank == null)
            {
                return;
            }

            int currentSlots = Squad.Heroes.Length;
            int totalSlots = 1;

            for (int ix = 0; ix <= Grade; ix++)
            {
                Game.Settings.Reward rankReward = SingletonBehaviour<PlayerSettings>.Instance.Rank[ix].Reward;

                if (rankReward != null && rankReward.SquadSlots > 0)
                {
                    totalSlots += rankReward.SquadSlots;
                }
            }

            if (currentSlots < totalSlots)
            {
                Debug.Log("Current slots: " + currentSlots + ", to open: " + totalSlots);
                int toOpen = Mathf.Min(totalSlots - currentSlots, SingletonBehaviour<SquadSettings>.Instance.MaxSquadSize - currentSlots);
                if (toOpen > 0)
                {
                    Squad.AddSlots(toOpen);
                    Debug.Log("Opened " + toOpen + " slots");
                }
            }
        }

        /// <summary>
        /// Reads currentRank; the private setter only logs, so ++Rank in the Grade setter leaves
        /// the value as it is.
        /// </summary>
        public int Rank
        {
            get { return currentRank; }
            private set { Debug.Log("Rank now is only zero. And was not set to " + value); }
        }

        // =======================
        public int TargetGlory
        {
            // Glory needed for the next grade, taken from the next Rank entry; int.MaxValue at the
            // top grade or without rank settings, so glory never reaches it.
            get
            {
                return
                    settings.Rank == null || currentGrade >= TargetGrade
                        ? int.MaxValue : settings.Rank[currentGrade + 1].Glory;
            }
        }

        // =======================
        public int TargetGrade { get { return settings.Rank.Length - 1; } }

        // =======================
        public int CurrentTitle
        {
            // Falls back to 0, with a log, when rank settings are missing or the grade lies
            // outside them.
            get
            {
                if (settings.Rank == null)
                {
                    Debug.Log("Rank settings is null");
                    return 0;
                }
                if (currentGrade >= settings.Rank.Length)
                {
                    Debug.Log("Wrong grade: " + currentGrade);
                    return 0;
                }

                return settings.Rank[currentGrade].Title;
            }
        }
        // =======================
        public int CurrentGradeIcon
        {
            // Same fallback to 0 as CurrentTitle, without logging.
            get
            {
                return settings.Rank == null || currentGrade >= settings.Rank.Length ?
                0 : settings.Rank[currentGrade].Icon;
            }
        }

        // =======================
        public double PlayedTime
        {
            get { return playedTime; }
            set { playedTime = value; }
        }

        // =======================
        public TimeSpan TotalPlayingTime
        {
            // Example: 2 hours stored and an object created 10 minutes ago give 2:10:00. The
            // setter replaces only the stored part, so the time since creation is still added on
            // top.
            get
            {
                // time from playingTime last check
                TimeSpan newTimeSpan = DateTime.UtcNow.Subtract(loadedTime);

                return playingTime.Add(newTimeSpan);
            }
            set { playingTime = value; }
        }

        // =======================
        public bool CloudSaveEnabled
        {
            get { return cloudSaveEnabled; }
            set { cloudSaveEnabled = value; }
        }

        // =======================
        public int Gold
        {
            // Reading resets first, so a plain value that differs from goldSecure is replaced and
            // logged before it is returned.
            get
            {
                CheckGoldValues();
                return gold;
            }
            // Negative totals throw ArgumentException before anything changes. Both copies are
            // updated together, and only decreases are reported to analytics, with the new
            // balance.
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException("Gold can not be less than 0");
                }

                var oldValue = gold;
                CheckGoldValues();

                gold = value;
                goldSecure.Value = gold;

                if (oldValue > gold)
                {
                    GameAnalyticsTracker.DecreaseMoneyPlayer(gold);
                }
            }
        }

        /// <summary>
        /// The SecureInt is the reference: when the plain field differs, it is overwritten and a
        /// warning logged. The first call creates the SecureInt from the current plain value, which
        /// is why Initialize can use goldSecure right after calling this.
        /// </summary>
        private void CheckGoldValues()
        {
            if (goldSecure != null)
            {
                var goldCheck = goldSecure.Value;
                if (gold != goldCheck)
                {
                    UnityEngine.Debug.LogWarningFormat("Inconsistent player soft valuta value = {0} valid value = {1}", gold, goldCheck);
                    gold = goldCheck;
                }
            }
            else
            {
                goldSecure = new SecureInt(gold);
            }
        }

        // =======================
        public int Diamond
        {
            // Reads reset diamond from diamondSecure first, as for gold.
            get
            {
                CheckDiamondValues();
                return diamond;
            }
            // Same rules as the Gold setter: negative totals throw, and decreases are reported
            // with the new balance.
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException("Gems can not be less than 0");
                }

                var oldValue = diamond;
                CheckDiamondValues();

                diamond = value;
                diamondSecure.Value = diamond;

                if (oldValue > diamond)
                {
                    GameAnalyticsTracker.DecreaseGemsPlayer(diamond);
                }
            }
        }

        /// <summary>
        /// Same resetting as CheckGoldValues, for diamonds.
        /// </summary>
        private void CheckDiamondValues()
        {
            if (diamondSecure != null)
            {
                var diamondCheck = diamondSecure.Value;
                if (diamond != diamondCheck)
                {
                    UnityEngine.Debug.LogWarningFormat("Inconsistent player hard valuta value = {0} valid value = {1}", diamond, diamondCheck);
                    diamond = diamondCheck;
                }
            }
            else
            {
                diamondSecure = new SecureInt(diamond);
            }
        }

        // =======================
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        // =======================
        public List<Reward> LastReward { get; set; }

        // =======================
        public int LifesTimerLimit
        {
            get { return timerMaxLifes; }
            // Clamped to 0..MaxLifes; UpdateLifesTimer stops regeneration at this count.
            set { timerMaxLifes = Mathf.Clamp(value, 0, settings.MaxLifes); }
        }
        // =======================
        public SerializableDateTime LifesTimerStarted { get { return lifesTimerStarted; } }
        // =======================
        public SerializableDateTime BeginningDateTime
        {
            get { return beginningDateTime; }
            set { beginningDateTime = value; }
        }
        // =======================
        public DateTime FirstDateTime
        {
            get { return firstDateTime; }
            set { firstDateTime = value; }
        }

        // =======================
        public int PrevWinstrickDamage { get; private set; }
        public SerializableDateTime PrevWinstrickTimer { get; private set; }
        public SerializableDateTime PrevWinstrickEndTimer { get; private set; }

        /// <summary>
        /// Setting a lower value keeps the stored one: setting 4 when 6 is stored leaves 6.
        /// </summary>
        public int WinCount
        {
            get { return winCount; }
            internal set { winCount = Mathf.Max(winCount, value); }
        }
        public int PvpCount
        {
            get { return pvpCount; }
            internal set { pvpCount = Mathf.Max(pvpCount, value); }
        }
        public int MaxWinStreak
        {
            get { return maxWinStreak; }
            internal set { maxWinStreak = Mathf.Max(maxWinStreak, value); }
        }

        /// <summary>
        /// Evaluated from the PlayerSettings multiplier formula with this profile as context; 0
        /// when no formula is returned. WinstreakDamage computes the same value through the
        /// singleton settings.
        /// </summary>
        public int WinstrickDamage
        {
            get
            {
                Formula formula = FormulaManager.GetFormula(settings.WinstrickDamage.Multiplier, null, null, null, this, null);

                return formula != null ? formula.ValueInt : 0;
            }
        }

        // =======================
        public int Lifes
        {
            // Reads reset lifes from lifesSecure first.
            get
            {
                CheckLifesValues();
                return lifes;
            }
            // Clamped to 0..MaxLifes; reaching the maximum clears the regeneration timer. The log
            // prints the requested value, which can differ from the stored one after clamping.
            set
            {
                CheckLifesValues();
                lifes = Mathf.Clamp(value, 0, settings.MaxLifes);

                if (lifes >= settings.MaxLifes)
                {
                    lifesTimerStarted = null;
                }

                lifesSecure.Value = lifes;

                Debug.Log("Lifes now: " + value);
            }
        }

        // =======================
        public PlayerLevelUpInfo LastLevelUpInfo { get; private set; }

        // =======================
        public void ActualizeWinstreak(long winstreakEndMillisFrom1970, int newWinstreakStep) 
        {
            // Sync applies only to the registered Instance, whose winstreak fields the Instance
            // getter overwrites from the statics on every read; without updating the statics here,
            // the new step and timer would be replaced on the next access. The previous step is
            // recorded only when the step actually changes.
            bool needSync = this == hackInstance;
            if (needSync && WinstreakStep != newWinstreakStep)
            {
                WinstreakPreviousStep = WinstreakStep;
            }
            WinstreakStep = newWinstreakStep;
            WinstreakEndTimer = GameCore.ConvertServerTimeToDateTime(winstreakEndMillisFrom1970);

            if (needSync)
            {
                localPlayerWinstreakStep = WinstreakStep;
                localWinstreakEndTimer = WinstreakEndTimer;
            }
        }

        /// <summary>
        /// For Instance, these two are overwritten from the static mirrors whenever Instance is
        /// read.
        /// </summary>
        public SerializableDateTime WinstreakEndTimer { get; private set; }
        public int WinstreakStep { get; private set; }
        /// <summary>
        /// Backed by a static field, so every PlayerProgress reads and writes the same value.
        /// </summary>
        public int WinstreakPreviousStep
        {
            get { return localPlayerWinstreakPreviousStep; }
            set { localPlayerWinstreakPreviousStep = value; }
        }

        public int WinstreakDamage
        {
            get
            {
                Formula formula = FormulaManager.GetFormula(SingletonBehaviour<PlayerSettings>.Instance.WinstrickDamage.Multiplier, null, null, null, this, null);

                return formula != null ? formula.ValueInt : 0;
            }
        }

        public double WinstreakDuration
        {
            get
            {
                // An expired or missing end time resets step and timer, on this object and in the
                // statics, and returns 0, so reading this property ends an expired streak.
                // Example: end at 12:00:30 and now at 12:00:00 give 30 seconds.
                if (WinstreakEndTimer == null || NowTimeUtc >= WinstreakEndTimer)
                {
                    localWinstreakEndTimer = WinstreakEndTimer = null;
                    localPlayerWinstreakStep = WinstreakStep = 0;
                    return 0;
                }

                TimeSpan span = WinstreakEndTimer - NowTimeUtc;

                return span.TotalSeconds;
            }
        }

        // =======================
        // If we use Time.deltaTime, time will be down when packet transferring to another device.
        public static DateTime NowTimeUtc { get { return GameCore.CurrentTimeUtc; } }
        // =======================
        public int Glory
        {
            get
            {
                return glory;
            }
            set
            {
                // Lowering glory, or adding at the top grade, changes nothing except recording an
                // empty level-up info.
                if (glory > value || !CanAddGlory)
                {
                    SetEmptyLevelUpInfo();
                    return;
                }

                // State before the change, passed to PlayerLevelUpInfo.
                int inc = value - glory,
                    oldGlory = glory,
                    oldTargetGlory = TargetGlory,

                    oldGrade = currentGrade,
                    oldTargetGrade = TargetGrade,

                    oldRank = currentRank,
                    oldSquadSize = Squad.Heroes.Length;

                glory = value;

                int currentTargetGlory = oldTargetGlory;
                LastLevelUpInfo = new PlayerLevelUpInfo(inc, oldGlory, oldTargetGlory, oldGrade, oldTargetGrade, oldRank, oldSquadSize, this);
                // Consumes glory grade by grade. Example: 80 of 100, set to 250: one grade leaves
                // 150, the next target of 120 leaves 30 after a second grade, and a target of 200
                // ends the loop with glory 30. Each ++Grade may grant that grade's reward through
                // TakeReward, which adds reward glory through this same setter and saves.
                while (glory >= currentTargetGlory && CanAddGlory)
                {
                    glory -= currentTargetGlory;
                    ++Grade;

                    currentTargetGlory = TargetGlory;
                }
                // At the top grade any leftover glory is discarded.
                if (!CanAddGlory)
                {
                    glory = 0;
                }

                // Rebuilt after the loop so its current values describe the grade reached.
                LastLevelUpInfo = new PlayerLevelUpInfo(inc, oldGlory, oldTargetGlory, oldGrade, oldTargetGrade, oldRank, oldSquadSize, this);
                // Only for the registered Instance; && evaluates GradesCollected, which changes
                // state, only while PvP is still locked. Setting Info.PvP also saves.
                if (this == Instance && !Instance.Info.PvP && GradesCollected > 1)
                {
                    Instance.Info.PvP = true;
                }
            }
        }

        // =======================
        /// <summary>
        ///add to currentGrade and if nessesary add rank.
        /// </summary>
        public int Grade
        {
            get { return currentGrade; }
            // Decreases and values past the last Rank entry are ignored, so currentGrade always
            // indexes Rank.
            private set
            {
                var prevGrade = currentGrade;

                if (currentGrade > value)
                {
                    return;
                }
                if (value >= SingletonBehaviour<PlayerSettings>.Instance.Rank.Length)
                {
                    return;
                }

                int rankTargetGlory = TargetGrade;
                currentGrade = value;

                while (currentGrade >= rankTargetGlory && CanAddGlory)
                {
                    currentGrade -= rankTargetGlory;
                    ++Rank;

                    rankTargetGlory = TargetGrade;
                }

                // Grants the reward set for the new grade if it has any content. Squad slot
                // rewards open slots while the squad is below its maximum; once full, the
                // configured gold and diamonds are replaced by GradeRewardsSettings amounts for
                // this grade. Slots are opened directly and are not part of the Reward passed to
                // TakeReward.
                Game.Settings.Reward gradeReward = SingletonBehaviour<PlayerSettings>.Instance.Rank[currentGrade].Reward;
                if (gradeReward != null)
                {
                    if ((gradeReward.Heroes != null && gradeReward.Heroes.Length > 0)
                        || (gradeReward.Items != null && gradeReward.Items.Length > 0)
                        || gradeReward.SquadSlots > 0 || gradeReward.Gold > 0 || gradeReward.Glory > 0 || gradeReward.Diamond > 0)
                    {
                        int gold = gradeReward.Gold;
                        int diamond = gradeReward.Diamond;
                        if (gradeReward.SquadSlots > 0)
                        {                            
                            if (Squad.Heroes.Length < Squad.Settings.MaxSquadSize)
                            {
                                Squad.AddSlots(gradeReward.SquadSlots);
                            }
                            else
                            {
                                gold = SingletonBehaviour<GradeRewardsSettings>.Instance.GetGold(currentGrade);
                                Debug.Log("All slots received. Giving gold reward: " + gold);

                                diamond = SingletonBehaviour<GradeRewardsSettings>.Instance.GetDiamond(currentGrade);
                                Debug.Log("All slots received. Giving diamond reward: " + diamond);
                            }
                        }
                        var reward = new Reward
                        (
                            gold,
                            gradeReward.Glory > 0 ? gradeReward.Glory : 0,
                            0,
                            diamond,
                            gradeReward.Items,
                            gradeReward.Heroes,
                            gradeReward.TreasureChests
                        );
                        TakeReward(reward);
                    }
                }
                // At the top grade the grade is pinned to TargetGrade.
                if (!CanAddGlory)
                {
                    currentGrade = rankTargetGlory;
                }

                // Analytics only for the registered Instance and only when the grade rose.
                if (this == Instance && prevGrade < currentGrade)
                {
                    GameAnalyticsTracker.ObtainedNewRank();
                }
            }

        }

        /// <summary>
        /// Same resetting as CheckGoldValues, for lives.
        /// </summary>
        private void CheckLifesValues()
        {
            if (lifesSecure != null)
            {
                var lifesCheck = lifesSecure.Value;
                if (lifes != lifesCheck)
                {
                    UnityEngine.Debug.LogWarningFormat("Inconsistent player lifes value = {0} valid value = {1}", lifes, lifesCheck);
                    lifes = lifesCheck;
                }
            }
            else
            {
                lifesSecure = new SecureInt(lifes);
            }
        }

        /// <summary>
        /// Starts the regeneration interval only if none is running, so repeated calls keep the
        /// first start time.
        /// </summary>
        public void FixateLifesTimerIfIsEmpty()
        {
            if (lifesTimerStarted == null)
            {
                lifesTimerStarted = NowTimeUtc;
            }
        }

        // =======================
        internal void SetEmptyLevelUpInfo()
        {
            // Received glory 0 and identical before and after values, for callers that read a
            // level-up info even when nothing changed.
            LastLevelUpInfo = new PlayerLevelUpInfo
            (
                0,
                Glory, TargetGlory,
                Grade, TargetGrade,
                Rank,
                Squad.Heroes.Length,
                this
            );
        }
        // ======================
        public void TakeReward(Reward reward)
        {
            // LastReward gathers every reward since the last TakeReward(null), which clears it.
            // Currencies go through their setters, so the secure copies stay in step and a
            // negative total throws.
            if (LastReward == null)
            {
                LastReward = new List<Reward>();
            }

            if (reward == null)
            {
                LastReward.Clear();
                return;
            }

            LastReward.Add(reward);
            Gold += reward.Gold;
            Diamond += reward.Diamond;
            Glory += reward.Glory;

            // reward.Items must be non-null; null entries are skipped. Each item gets the next
            // itemCounter id, and the created ItemProgress is passed back to the reward at the
            // same index.
            for (int i = 0, count = reward.Items.Length; i < count; i++)
            {
                if (reward.Items[i] == null) { continue; }

                var itemProgress = new ItemProgress(reward.Items[i]);
                itemProgress.Id = itemCounter++;

                Inventory.Add(itemProgress);
                reward.FetchLocalItem(i, itemProgress);
            }

            // AddHeroInternal returns null for a hero already owned, where it only adds a soul,
            // and that null is what the reward receives for that index.
            for (int i = 0, count = reward.HeroesConverted.Length; i < count; i++)
            {
                reward.FetchLocalHero(i, AddHeroInternal(reward.HeroesConverted[i], null));
            }

            // Only the first treasure chest is handed to the TreasuryController.
            if (reward.TreasureChests != null &&
                reward.TreasureChests.Length > 0 &&
                reward.TreasureChests[0] != null)
            {
                SingletonMonoBehaviour<TreasuryController>.Instance.TakeChestInPvE(reward.TreasureChests[0]);
            }

            Save();
        }
        // =======================
        public void SetEmptyHeroesExperienceStats()
        {
            // The heroes are copied into an array first, then each one's level-up infos are
            // cleared.
            HeroProgress[] allHeroes = HeroesInSquadAndCollection.ToArray();
            for (int heroIndex = 0; heroIndex < allHeroes.Length; heroIndex++)
            {
                allHeroes[heroIndex].ClearLevelUpInfos();
            }
        }
        // =======================
        public void Save()
        {
            // Resetting first makes the saved plain fields match the secure copies; MaxWinStreak
            // keeps the larger of its value and the current step.
            CheckGoldValues();
            CheckDiamondValues();
            CheckLifesValues();

            MaxWinStreak = WinstreakStep;

            Manager.SaveProfile(this);
        }
        // =======================
        public static void StaticSave()
        {
            // Saves the registered Instance, not necessarily the object a caller holds; with no
            // instance set this throws.
            Instance.Save();
        }
        // =======================
        public void AddHero(HeroSettings hero)
        {
            if (hero != null)
            {
                // Attributes the hero to the shop in analytics; a null hero is ignored without
                // saving.
                AddHeroInternal(hero, null, GameAnalyticsTracker.ObtainPlace.Shop);
                Save();
            }
        }
        // =======================
        public void UpdateLifesTimer()
        {
            // Below the cap, time elapsed since lifesTimerStarted becomes lives, one per
            // LifesTimer seconds; without a running timer a new interval starts now. At or above
            // the cap the timer is cleared.
            if (lifes < timerMaxLifes)
            {
                if (lifesTimerStarted != null)
                {
                    try
                    {
                        double passedSecondsFromPreviousUpdate = (NowTimeUtc - lifesTimerStarted).TotalSeconds;

                        // A zero or negative span, as after the clock moves back, restarts the
                        // interval from now.
                        if (passedSecondsFromPreviousUpdate <= 0)
                        {
                            lifesTimerStarted = NowTimeUtc;
                            return;
                        }

                        double lifesTimer = settings.LifesTimer;

                        CheckLifesValues();

                        // Strictly greater, so exactly one elapsed interval grants nothing until a
                        // later call. Example: interval 600 s, 1500 s elapsed, 1 life, cap 5:
                        // lives go to 2 and then 3, 300 s remain and the loop stops.
                        if (passedSecondsFromPreviousUpdate > lifesTimer)
                        {
                            do
                            {
                                ++lifes;
                                passedSecondsFromPreviousUpdate -= lifesTimer;
                            } while (lifes < timerMaxLifes && passedSecondsFromPreviousUpdate > lifesTimer);

                            if (lifes >= timerMaxLifes)
                            {
                                lifes = timerMaxLifes;
                                lifesTimerStarted = null;
                            }
                            else
                            {
                                // Leftover seconds are kept by backdating the start, so the
                                // example above restarts the timer 300 s ago; fractions of a
                                // second are truncated by the cast.
                                if (passedSecondsFromPreviousUpdate <= 0)
                                {
                                    passedSecondsFromPreviousUpdate = 0;
                                }
                                lifesTimerStarted = NowTimeUtc.Subtract(new TimeSpan(0, 0, (int)passedSecondsFromPreviousUpdate));
                            }

                            // The secure copy is updated because lifes was changed directly above.
                            lifesSecure.Value = lifes;
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception restarts the interval from now.
                        lifesTimerStarted = NowTimeUtc;
                    }
                }
                else
                {
                    lifesTimerStarted = NowTimeUtc;
                }

            }
            else
            {
                lifesTimerStarted = null;
            }
        }
        // =======================
        public HeroProgress GetPlayersHero(int heroId)
        {
            // Exact id only; GetPlayersHeroById also maps the id through the upgrade chain.
            return HeroesInSquadAndCollection.FirstOrDefault(hero => hero.Settings.Id == heroId);
        }

        // =======================
        public void SetEventRewardReceived(int eventId)
        {
            // Relies on eventsWithReceivedRewards existing, which Initialize ensures.
            eventsWithReceivedRewards.Add(eventId);
        }

        // =======================
        public bool IsRewardForEventReceived(int eventId)
        {
            return eventsWithReceivedRewards.Contains(eventId);
        }

        // =======================
        public bool IsExistsNotConfirmedAttempt()
        {
            // Same check as IsExistsBuyingAttempt; CanPlayerBuyAttemptForEvent is its negation.
            return eventsAttemptsStatus != EventAttemptStatus.None;
        }

        public bool IsNextHeroConvertToSoul(HeroSettings recvHero, bool isNeedAddHero = false)
        {
            return false;
        }

        // =======================
        public bool IsExistsBuyingAttempt()
        {
            return eventsAttemptsStatus != EventAttemptStatus.None;
        }

        // =======================
        public bool CanPlayerBuyAttemptForEvent()
        {
            return eventsAttemptsStatus == EventAttemptStatus.None;
        }

        public Fraction Fraction
        {
            get { return fraction; }
        }

        // =======================
        public void ClearAttemptBoughtForEvent()
        {
            // Clears every attempt flag at once.
            eventsAttemptsStatus = EventAttemptStatus.None;
        }

        // =======================
        public void AddEventAttempt(EventAttemptStatus status)
        {
            // Adds the flag to any already set, then notifies EventsController.
            eventsAttemptsStatus |= status;
            EventsController.Instance.EventAttemptBoughtVerified();
        }

        // =======================
        public void Buy(string productId, Action<string> onSuccess, Action<string> onFailed)
        {
            // A null failure callback becomes a no-op, so every path can call it. Callbacks
            // receive the requested productId, not the id the store reports.
            onFailed = onFailed ?? ((a) => { });

            if (string.IsNullOrEmpty(productId))
            {
                onFailed(productId);
                return;
            }

            // No registered IStore counts as a failure.
            var store = Match3.Game.Interface.Get<Match3.Game.Interfaces.IStore>();

            if (store == null)
            {
                onFailed(productId);
            }
            else
            {
                store.Buy(productId, (id) =>
                {
                    if (onSuccess != null)
                    {
                        onSuccess(productId);
                    }
                }, (id) => { onFailed(productId); });
            }
        }

        // =======================
        public void BuyCoins(string productId, int price, int amount, Action<string> onSuccess, Action<string> onFailed)
        {
            // Diamonds are charged before the store call and refunded in its failure callback, so
            // the balance stays reduced while the store works. A negative price or too few
            // diamonds fail without calling the store.
            onFailed = onFailed ?? ((a) => { });

            if (string.IsNullOrEmpty(productId))
            {
                onFailed(productId);
                return;
            }

            var store = Match3.Game.Interface.Get<Match3.Game.Interfaces.IStore>();

            if (store == null)
            {
                onFailed(productId);
            }
            else
            {
                if (price >= 0 && Diamond >= price)
                {
                    Diamond -= price;
                    store.SoftBuy(productId, price, (id) =>
                    {
                        if (onSuccess != null)
                        {
                            onSuccess(productId);
                        }
                    }, (id) => { Diamond += price; onFailed(productId); });
                }
                else
                {
                    onFailed(productId);
                }
            }
        }

        // =######################
        public InstanceProgress GetInstanceProgress(int instanceId)
        {
            // Linear search by id; null when absent.
            return instances.FirstOrDefault(inst => inst.Id == instanceId);
        }

        /// <summary>
        /// Resolves the id to the owned member of its upgrade chain, so owning any rarity of the
        /// hero counts.
        /// </summary>
        public bool HasPlayerHeroOfChain(int heroId)
        {
            int currentId = GetCurrentRarityHeroId(heroId);
            return HeroesInSquadAndCollection.Any(hero => hero.Settings.Id == currentId);
        }

        /// <summary>
        /// Ids in SetsOfHeroes already point at the owned rarity, so exact matching finds the owned
        /// heroes; a set with the given settings id must exist.
        /// </summary>
        public List<HeroProgress> GetHeroesSetProgress(SetOfHeroesSettings setOfHeroesSettings)
        {
            List<HeroProgress> result = new List<HeroProgress>();

            List<HeroProgress> playerHeroes = HeroesInSquadAndCollection.ToList();
            SetOfHeroes setOfHeroes = SetsOfHeroes.FirstOrDefault(
                s => s.settings.Id == setOfHeroesSettings.Id
            );

            foreach(int heroId in setOfHeroes.Heroes)
            {
                HeroProgress hero = playerHeroes.Find(h => h.Settings.Id == heroId);
                if(hero != null)
                {
                    result.Add(hero);
                }
            }

            return result;
        }

        /// <summary>
        /// The owned set member with the lowest GetRarityIndex decides; Common when none is owned.
        /// </summary>
        public Rarity GetHeroesSetRarity(SetOfHeroesSettings setOfHeroesSettings)
        {
            List<HeroProgress> heroProgresses = GetHeroesSetProgress(setOfHeroesSettings);
            HeroProgress rarityChecker = heroProgresses
                .OrderBy(h => h.Settings.GetRarityIndex()).ToList().FirstOrDefault();

            return rarityChecker != null ? rarityChecker.Settings.Rarity : Rarity.Common;
        }

        /// <summary>
        /// First set whose id list holds the hero's id, or null. It matches current ids, which
        /// AddHeroInternal remaps after each new hero.
        /// </summary>
        public SetOfHeroes GetHeroSetOfHeroes(HeroSettings heroSetting)
        {
            return SetsOfHeroes.FirstOrDefault(
                setOfHeroes => setOfHeroes.Heroes.Contains(heroSetting.Id)
            );
        }

        /// <summary>
        /// Full when every listed hero's chain has an owned member; a null set is never full.
        /// </summary>
        public bool IsHeroSetFull(SetOfHeroes setOfHeroes)
        {
            return setOfHeroes != null &&
                   setOfHeroes.Heroes.All((hero) => HasPlayerHeroOfChain(hero));
        }

        public HashSet<SetOfHeroes> SetsOfHeroes
        {
            get
            {
                // Built on first access and rebuilt whenever AddHeroInternal adds a hero.
                if (setsOfHeroes == null)
                {
                    UpdateSetOfHeroes();
                }
                return setsOfHeroes;
            }
            set { setsOfHeroes = value; }
        }

        /// <summary>
        /// Builds one SetOfHeroes per configured set and replaces each id with
        /// GetCurrentRarityHeroId's result. The setter call drops the previous collection before
        /// the loop refills it.
        /// </summary>
        private void UpdateSetOfHeroes()
        {
            SetsOfHeroes = new HashSet<SetOfHeroes>();

            foreach (var setSettings in MultitonBehaviour<object, SetOfHeroesSettings>.AllInstances)
            {
                SetOfHeroes setOfHeroes = new SetOfHeroes(setSettings.Heroes, setSettings);

                for (int i = 0; i < setOfHeroes.Heroes.Count; i++)
                {
                    int currentId = GetCurrentRarityHeroId(setOfHeroes.Heroes[i]);

                    if (setOfHeroes.Heroes[i] != currentId)
                    {
                        Debug.Log("Change in set " + setSettings.Id + " hero " + setOfHeroes.Heroes[i] + " -> " + currentId);
                        setOfHeroes.Heroes[i] = currentId;
                    }
                }

                SetsOfHeroes.Add(setOfHeroes);
            }
        }

        /// <summary>
        /// Example with chain 1 → 2 → 3 where only 2 is owned: asking for 2 returns it at once, 1
        /// walks forward to 2, and 3 walks back to 2. With nothing owned, asking for 2 walks back
        /// to 1 and returns 1, the start of the chain. An id with no settings is returned
        /// unchanged.
        /// </summary>
        public int GetCurrentRarityHeroId(int id)
        {
            bool playerHasHero = HeroesInSquadAndCollection.FirstOrDefault(h => h.Settings.Id == id) != null;

            if (playerHasHero)
            {
                return id;
            }

            HeroSettings heroToCheck = MultitonBehaviour<object, HeroSettings>.AllInstances.FirstOrDefault(h => h.Id == id);
            HeroSettings baseHero = heroToCheck;

            // Forward walk along UpgradeTo, ending at the chain end, a missing entry or a hero
            // that upgrades to itself.
            while (!playerHasHero && heroToCheck != null && heroToCheck.UpgradeTo > 0 && heroToCheck.UpgradeTo != heroToCheck.Id)
            {
                heroToCheck = MultitonBehaviour<object, HeroSettings>.AllInstances.FirstOrDefault(h => h.Id == heroToCheck.UpgradeTo);
                
                playerHasHero = heroToCheck == null ? false :
                    HeroesInSquadAndCollection.FirstOrDefault(h => h.Settings.Id == heroToCheck.Id) != null;                
            }

            if (playerHasHero)
            {
                return heroToCheck.Id;
            }

            heroToCheck = baseHero;
            HeroSettings lastHeroToCheck = heroToCheck;

            // Backward walk: finds a hero that upgrades into the current one; lastHeroToCheck
            // keeps the earliest entry reached.
            while (!playerHasHero && heroToCheck != null)
            {                
                heroToCheck = MultitonBehaviour<object, HeroSettings>.AllInstances.FirstOrDefault(h => h.UpgradeTo == heroToCheck.Id);

                playerHasHero = heroToCheck == null ? false :
                    HeroesInSquadAndCollection.FirstOrDefault(h => h.Settings.Id == heroToCheck.Id) != null;

                if (heroToCheck == null)
                {
                    break;
                }

                lastHeroToCheck = heroToCheck;
            }

            if (playerHasHero)
            {
                return heroToCheck.Id;
            }

            return lastHeroToCheck != null ? lastHeroToCheck.Id : id;
        }

        public HeroSettings GetCurrentRarityHeroSettings(HeroSettings hero)
        {
            // Settings for the resolved id, looked up through GetInstance.
            return MultitonBehaviour<object, HeroSettings>.GetInstance(GetCurrentRarityHeroId(hero.Id));
        }

        private HeroProgress AddHeroInternal(HeroSettings newHero, HeroProgress oldProgress = null,
                                             GameAnalyticsTracker.ObtainPlace obtainPlace = GameAnalyticsTracker.ObtainPlace.Unknown)
        {
            if (newHero == null)
            {
                return null;
            }

            // Chain ownership is read before anything is added, since adding changes the answer.
            bool alreadyHaveHeroOfChain = HasPlayerHeroOfChain(newHero.Id);
            GameAnalyticsTracker.ObtainedNewHero(newHero.Id, newHero.Rarity, obtainPlace, 0);

            // An exact duplicate only adds a soul and returns null, which callers read as no new
            // hero. If it completes the hero's set, analytics records it, and the set's shown flag
            // is written to PlayerPrefs when a hero of this chain was already owned and the flag
            // was unset.
            foreach (HeroProgress hero in HeroesInSquadAndCollection)
            {
                if (hero.Settings.Id == newHero.Id)
                {
                    hero.CurrentSoulCount++;

                    // Hero set check
                    SetOfHeroes setOfHeroes = GetHeroSetOfHeroes(newHero);
                    if (IsHeroSetFull(setOfHeroes))
                    {
                        GameAnalyticsTracker.ObtainedHeroSet(setOfHeroes.settings.Id);

                        if (alreadyHaveHeroOfChain &&
                            !IsHeroSetCollectedWindowShown(setOfHeroes.settings.Id))
                        {
                            SetHeroSetCollectedWindowShown(setOfHeroes.settings.Id);
                        }
                    }

                    return null;
                }
            }

            HeroProgress progress;
            // oldProgress carries experience, level, items and souls into the new hero, as
            // UpgradeRarity uses it.
            if (oldProgress == null)
            {
                progress = new HeroProgress(newHero, null);
            }
            else
            {
                progress = new HeroProgress(newHero, oldProgress.Expirience, oldProgress.CurrentLevel, oldProgress.Items, oldProgress.CurrentSoulCount, null);
            }
            progress.Owner = this;
            progress.InitializeItems();
            AllHeroes.Add(progress);
            // Rebuilt because set ids resolve differently once this hero is owned.
            UpdateSetOfHeroes();

            return progress;
        }

        public void SetHeroSetCollectedWindowShown(int heroesSetId)
        {
            // Flag kept per set id in PlayerPrefs, outside the saved profile.
            Match3.PlayerPrefs.SetInt("HeroSetCollectedWindowShown" + heroesSetId, 1);
        }

        public bool IsHeroSetCollectedWindowShown(int heroesSetId)
        {
            int shown = Match3.PlayerPrefs.GetInt("HeroSetCollectedWindowShown" + heroesSetId, 0);

            return shown > 0;
        }

        /// <summary>
        /// Reads activity flags stored under "GAME_ACTIVITIES"; when present they are deserialized
        /// and the key is scheduled for deletion, otherwise defaults are used.
        /// </summary>
        private void GameActivitiesSettingsRestore()
        {
            string gameActivitiesData = Match3.PlayerPrefs.GetString("GAME_ACTIVITIES", null);

            if (string.IsNullOrEmpty(gameActivitiesData))
            {
                Info = new GameActivities();
            }
            else
            {
                Info = Manager.Deserialize<GameActivities>(gameActivitiesData);

                Match3.PlayerPrefs.DeleteKeyPostoponed("GAME_ACTIVITIES");
            }
        }

        /// <summary>
        /// Prepares a freshly built or loaded profile. Currencies are reset first, which also
        /// creates the secure copies used by the softValuta step at the end; heroes and items whose
        /// settings no longer resolve are dropped, owners and items are set up, and missing
        /// collections are created.
        /// </summary>
        void IInitialization.Initialize()
        {
            CheckGoldValues();
            CheckDiamondValues();
            CheckLifesValues();

            if (allHeroes == null)
            {
                allHeroes = new HashSet<HeroProgress>();
            }
            allHeroes.RemoveWhere(hero => hero == null || hero.Settings == null);
            foreach (HeroProgress hero in allHeroes)
            {
                hero.Owner = this;
                hero.InitializeItems();
            }

            squad = squad ?? new SquadProgress();
            // Squad slots keep their positions; a hero with missing settings leaves an empty slot.
            for (int ix = 0, maxix = squad.Heroes.Length; ix < maxix; ix++)
            {
                if (squad.Heroes[ix] != null) {
                    if (squad.Heroes[ix].Settings == null) {
                        squad.Heroes[ix] = null;
                    } else {
                        squad.Heroes[ix].Owner = this;
                        squad.Heroes[ix].InitializeItems();
                    }
                }
            }

            inventory = inventory ?? new InventoryProgress();
            foreach (InventorySlot slot in inventory.Slots)
            {
                // Items whose settings are gone are cleared from their slot; items still carrying
                // a negative id get the next itemCounter value.
                if (slot.Item != null && slot.Item.Settings == null)
                {
                    slot.Item = null;
                }
                else if (slot.Item != null && slot.Item.Id < 0) {
                    slot.Item.Id = itemCounter++;
                }
            }

            eventsWithReceivedRewards = eventsWithReceivedRewards ?? new HashSet<int>();

            // Removes a null entry from the inventory.
            inventory.Remove(null);

            Info = Info ?? new GameActivities();
            // The regeneration cap is reset to the maximum before the timer is brought up to date.
            timerMaxLifes = settings.MaxLifes;
            UpdateLifesTimer();

            // softValuta is added to gold and zeroed, so a repeated initialization does not add it
            // twice; negative values add nothing.
            gold += Mathf.Max(0, softValuta);
            goldSecure.Value = gold;
            softValuta = 0;
        }

        // -------------------
        void IStoreBuyableActivity.OnBuyStoreProductSuccess(string productSku)
        {
            // Only the first bank item with this product id is handled, because every way out of
            // the loop body breaks. Its heroes are always granted; a non-consumable already marked
            // consumed stops before items and currencies; otherwise items, coin packs and diamond
            // packs are granted and a non-consumable is marked consumed. Currencies go to
            // Instance, not necessarily this object.
            foreach (BankItemSettings bankItem in
                MultitonBehaviour<object, BankItemSettings>.AllInstances.Where(
                            bankProductInfo => productSku == bankProductInfo.ProductId))
            {

                foreach (int heroId in bankItem.HeroesConverted)
                {
                    AddHeroAndTriggers(MultitonBehaviour<object, HeroSettings>.GetInstance(heroId));
                }

                if (!bankItem.IsConsumable && IsBankProductConsumed(bankItem))
                {
                    break;
                }

                foreach (int itemId in bankItem.Items)
                {
                    ItemSettings itemSettings = MultitonBehaviour<object, ItemSettings>.GetInstance(itemId);

                    if (itemSettings != null)
                    {
                        ItemProgress itemProgress = new ItemProgress(itemSettings);
                        itemProgress.Id = itemCounter++;
                        Inventory.Add(itemProgress);
                        TutorialTriggers.SetTriggerIfNeeded(TutorialTriggers.TutorialType.FirstItem);
                        TutorialHeroes.SetTriggerIfNeeded(TutorialHeroes.TutorialType.EquipItem);
                        GameAnalyticsTracker.ObtainedNewItem(itemSettings.Id, GameAnalyticsTracker.ObtainPlace.Shop);
                    }
                }

                foreach (CoinPack pack in bankItem.CoinPacks)
                {
                    Instance.Gold += pack.CurrentAmount;
                }

                foreach (DiamondPack pack in bankItem.DiamondPacks)
                {
                    Instance.Diamond += pack.CurrentAmount;
                }

                if (!bankItem.IsConsumable)
                {
                    ConsumeBankItem(bankItem);
                }

                break;
            }

            // This PlayerPrefs key is deleted after every purchase.
            Match3.PlayerPrefs.DeleteKey("UI.Bank.BankItem.ExistHeroes");


            // Special product ids are checked after bank items, each independently.
            if (productSku == SingletonBehaviour<PlayerSettings>.Instance.EventAttempsProductId)
            {
                Debug.LogWarningF("[PlayerProgress](OnBuyStoreProductSuccess): start!");
                // Granted only when no in-app attempt is pending, so a repeated callback does not
                // stack attempts.
                if ((eventsAttemptsStatus & EventAttemptStatus.InApp) == 0)
                {
                    AddEventAttempt(EventAttemptStatus.InApp);
                    
                    Save();
                    Debug.LogWarningF("[PlayerProgress](OnBuyStoreProductSuccess): buying is finished for events attempts.");
                }
                else
                {
                    Debug.LogWarningF("[PlayerProgress](OnBuyStoreProductSuccess): no waiting attemps!");
                }
            }

            if (productSku == SingletonBehaviour<PlayerSettings>.Instance.TreasurySlotProductId)
            {
                Debug.LogWarningF("[PlayerProgress](OnBuyStoreProductSuccess): bought treasury slot.");
				SingletonMonoBehaviour<TreasuryController>.Instance.UnlockSlot();
            }

			// The starter pack also unlocks a treasury slot.
			if (productSku == SingletonBehaviour<PlayerSettings>.Instance.StarterPackProductId)
            {
				Debug.LogWarningF("[PlayerProgress](OnBuyStoreProductSuccess): bought starter pack.");
				SingletonMonoBehaviour<TreasuryController>.Instance.UnlockSlot();
			}

            if (productSku == SingletonBehaviour<PlayerSettings>.Instance.RestoreLifesProductId)
            {
                Debug.LogWarningF("[PlayerProgress](OnBuyStoreProductSuccess): restore lifes.");
                // The Lifes setter runs first and clamps; LifesTimerLimit then receives MaxLifes,
                // the value of the inner assignment.
                LifesTimerLimit = Lifes = settings.MaxLifes;
                Save();
            }

            // Each slot index from the base size up to the maximum has its own product id; buying
            // slot i opens enough slots to reach i + 1. Example: base 3, max 6, 3 open and the
            // product for index 4 open 2; with 5 or more open nothing changes.
            for (int i = SingletonBehaviour<SquadSettings>.Instance.BaseSquadSize,
                 maxSquadSize = SingletonBehaviour<SquadSettings>.Instance.MaxSquadSize;
                 i < maxSquadSize; i++)
            {
                string sku = SingletonBehaviour<SquadSettings>.Instance.GetSlotSku(i);
                if (sku == productSku)
                {
                    int oldSize = Squad.Heroes.Length;
                    int newSize = i + 1;
                    int toOpen = newSize - oldSize;
                    if (toOpen > 0)
                    {
                        try
                        {
                            Squad.AddSlots(toOpen);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogWarning("Exception while opening squad slots by in-app: " + ex);
                        }
                    }
                    break;
                }
            }

            // Final save after all grants.
            Save();
        }

        /// <summary>
        /// AddHero saves before the tutorial triggers are set.
        /// </summary>
        private void AddHeroAndTriggers(HeroSettings heroSettings)
        {
            AddHero(heroSettings);
            TutorialTriggers.SetTriggerIfNeeded(TutorialTriggers.TutorialType.SquadSlot);
            TutorialTriggers.SetTriggerIfNeeded(TutorialTriggers.TutorialType.FirstHero);

            TutorialHeroes.SetTriggerIfNeeded(TutorialHeroes.TutorialType.SecondSlot);
            TutorialHeroes.SetTriggerIfNeeded(TutorialHeroes.TutorialType.SecondHero);
            TutorialHeroes.SetTriggerIfNeeded(TutorialHeroes.TutorialType.SwipePages);
        }

        public static void SetSomeTutorialTriggers()
        {
            // Sets the triggers only while IsRealPurchase is false.
            if (!IsRealPurchase)
            {
                TutorialTriggers.SetTriggerIfNeeded(TutorialTriggers.TutorialType.FirstHero);
                TutorialHeroes.SetTriggerIfNeeded(TutorialHeroes.TutorialType.SecondHero);
            }
        }

        void IStoreBuyableActivity.OnBuyStoreProductFail(string productSku)
        {
        }
        // -------------------
        public void ReforgeItem(ItemProgress item, bool forGold,
                                Action<ItemProgress> onReforgeComplete,
                                Action<bool> onReforgeFailed)

        {
            // The item must be reforgable; gold is checked and charged only when forGold is true.
            // On success the value is rerolled, the profile saved and onReforgeComplete called;
            // every failure, exceptions included, calls onReforgeFailed(false).
            try
            {
                if (
                        item != null
                     && item.Settings.IsReforgable
                    )
                {
                    if (
                        !forGold ||
                        Gold >= item.Settings.CostOfReforge
                    )
                    {
                        if (forGold)
                        {
                            Gold -= item.Settings.CostOfReforge;
                        }

                        Reforge(item);
                        Save();
                        onReforgeComplete(item);
                    }
                    else
                    {
                        onReforgeFailed(false); //not enought money
                    }
                }
                else
                {
                    onReforgeFailed(false);
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning("Error while reforge item: " + item.Id + " error: " + ex.Message);
                onReforgeFailed(false);
            }
        }
        // -------------------
        public static bool IsBankProductConsumed(BankItemSettings info)
        {
            // A missing key reads as -1, so only a stored positive value counts as consumed.
            string key = BankItemPrefKey(info);

            return Match3.PlayerPrefs.GetInt(key, -1) > 0;
        }
        public static void ConsumeBankItem(BankItemSettings info)
        {
            string key = BankItemPrefKey(info);
            // Written and flushed to PlayerPrefs at once.
            Match3.PlayerPrefs.SetInt(key, 1);
            Match3.PlayerPrefs.Save();
        }
        private static string BankItemPrefKey(BankItemSettings info)
        {
            return string.Format(BANK_ITEM_PREF_PATTERN, info.ProductId);
        }
        // -------------------
        private static bool Reforge(ItemProgress item)
        {
            // A range whose minimum is not below its maximum cannot change the value, so it
            // reports success without rerolling; otherwise the value is rerolled until it differs
            // from the current one.
            if (item.Settings.ItemValue.min >= item.Settings.ItemValue.max)
            {
                return true;
            }

            int newVal = item.Settings.ItemValue.Random;
            while (newVal == item.CurrentValue)
            {
                newVal = item.Settings.ItemValue.Random;
            }

            return item.Reforge(newVal);
        }

        /// <summary>
        /// Static mirror of Instance's WinstreakEndTimer.
        /// </summary>
        [Ignore]
        private static SerializableDateTime localWinstreakEndTimer = null;


        public static PlayerProgress Instance
        {
            // Every read resets the instance's currencies and lives and copies the static
            // winstreak mirrors into it, so reading Instance writes to it.
            get
            {
                if (hackInstance != null)
                {
                    hackInstance.CheckGoldValues();
                    hackInstance.CheckDiamondValues();
                    hackInstance.CheckLifesValues();
                    hackInstance.WinstreakEndTimer = localWinstreakEndTimer;
                    hackInstance.WinstreakStep = localPlayerWinstreakStep;
                }

                return hackInstance;
            }
            // Moves store registration from the previous instance to the new one, so purchase
            // callbacks reach only the current object.
            set
            {
                if (hackInstance != null)
                {
                    Store.UnregisterBuyableActivity(hackInstance);
                }
                hackInstance = value;
                Store.RegisterBuyableActivity(hackInstance);
            }
        }

        /// <summary>
        /// Copied into each new profile's dailyBonusTime at construction.
        /// </summary>
        public static long DailyBonusTime { get; set; }

        // =======================
        public void TryUsingPortal(Action<int[], int[]> onReceiveSucceeded, Action<Portal.ResultType> onReceiveFailed,
                                   bool isFreeActivation, BankCurrencyType currency)
        {
            // Diamond currency uses a gem portal, any other currency a gold portal. The portal is
            // kept until ApprovePortalUsage, which must follow this call.
            PortalType portalType = currency == BankCurrencyType.Diamond ? PortalType.Gem : PortalType.Gold;

            openedPortal = new Portal(this, portalType);
            openedPortal.TryUsingPortal(onReceiveSucceeded, onReceiveFailed, isFreeActivation, currency);
        }
        // -------------------
        public void ApprovePortalUsage(Portal.ResultType status, int[] heroesIds, int[] itemsIds)
        {
            // Forwards the result to the portal from TryUsingPortal and releases it; without a
            // prior TryUsingPortal openedPortal is null.
            openedPortal.ApprovePortalUsage(status, heroesIds, itemsIds);
            openedPortal = null;
        }
        // =======================
        public void TryUsingDailyBonus(Action<Reward> onReceiveSucceeded, Action<DailyBonus.ResultType> onReceiveFailed)
        {
            // The daily bonus is kept until ApproveDailyBonusUsage, which must follow this call.
            openedDailyBonus = new DailyBonus(this);
            openedDailyBonus.TryOpenDailyBonus(onReceiveSucceeded, onReceiveFailed);
        }

        public void ApproveDailyBonusUsage(DailyBonus.ResultType status, Game.Settings.Reward reward)
        {
            // Forwards the result to the bonus from TryUsingDailyBonus and releases it.
            openedDailyBonus.ApproveDailyBonusUsage(status, reward);
            openedDailyBonus = null;
        }
        // =======================
        public bool IsItemEquipped(ItemProgress item)
        {
            // True when any hero in the squad or collection holds the item.
            return HeroesInSquadAndCollection.Any(hero => hero.HasItem(item));
        }
        // =======================
        public HeroProgress GetPlayersHeroById(int id)
        {
            // Mapping through the upgrade chain first lets any rarity's id find the hero the
            // player owns.
            id = GetCurrentRarityHeroId(id);
            return HeroesInSquadAndCollection.FirstOrDefault(hero => hero != null && hero.Settings.Id == id);
        }
        // =======================
        public HeroProgress GetItemOwner(ItemProgress item)
        {
            return HeroesInSquadAndCollection.FirstOrDefault(hero => hero.HasItem(item));
        }

        // =======================
        public bool IsInstanceBattleComplete(int instanceId, int battleIndex)
        {
            // True when an instance with this id has at least one star at the index; missing
            // instances or indexes count as incomplete.
            return instances.Any(inst => inst.Id == instanceId && inst.GetStars(battleIndex) > 0);
        }

        // =======================
        public void AddBattle(int instanceId, int battleIndex, int stars)
        {
            // On first use, creates an instance with this id by growing the array by one.
            InstanceProgress instance = GetInstanceProgress(instanceId);
            if (instance == null)
            {
                Array.Resize(ref instances, instances.Length + 1);
                instances[instances.Length - 1] = instance = new InstanceProgress();
                instance.SetId(instanceId);
            }

            instance.AddBattle(battleIndex, stars);
        }
        // =======================
        public int GetInstanceStarsSum(int instanceId)
        {
            InstanceProgress instance = GetInstanceProgress(instanceId);
            if (instance == null)
            {
                return 0;
            }

            int sum = 0;
            // Sums stars over every battle, padding battles included at 0.
            for (int i = 0, count = instance.GetBattles().Length; i < count; i++)
            {
                sum += instance.GetStars(i);
            }
            return sum;
        }
        // =======================
        public void PrintInstancesProgress()
        {
            foreach (InstanceProgress instProgress in instances)
            {
                // Logs at error level.
                Debug.LogError(instProgress.ToString());
            }
        }

        public delegate void OnHeroUpgrade();

        /// <summary>
        /// Starts as an empty delegate so it can be invoked without a null check.
        /// </summary>
        [Ignore]
        public OnHeroUpgrade onHeroUpgrade = () => { };

        // =======================
        public HeroProgress UpgradeRarity(HeroProgress hero, bool silent = false)
        {
            // Replaces hero with the hero its settings upgrade to, keeping progress and squad
            // slot. Returns null when no valid target exists or the target is already owned; hero
            // is expected to be owned by this profile.
            HeroSettings heroSettings = hero.Settings;

            if (!CanUpgradeRarity(heroSettings))
            {
                Debug.Log("Hero " + heroSettings.Id + ": no hero for upgrading to");
                return null;
            }

            if (GetPlayersHero(heroSettings.UpgradeTo) != null)
            {
                Debug.Log("Hero " + heroSettings.Id + ": upgraded hero already owned");
                return null;
            }

            //Remove old
            int squadSlot;
            // Removed first so old and new hero are never owned together; the squad slot is kept
            // for the new hero.
            HeroProgress oldHero = RemoveHero(heroSettings, out squadSlot);
            Debug.Log("Changing rarity. Hero removed: " + heroSettings.Id);

            Save();

            int upgradeTarget = HeroProgress.GetUpgradeTarget(oldHero.Settings);
            // Souls spent on the upgrade are subtracted before progress is copied. Example: 25
            // souls and a target of 20 leave the new hero with 5.
            oldHero.CurrentSoulCount -= upgradeTarget;

            HeroSettings nextHero = MultitonBehaviour<object, HeroSettings>.AllInstances.FirstOrDefault(h => h.Id == heroSettings.UpgradeTo);

            // The ownership check above makes AddHeroInternal take its creation path and return a
            // new progress rather than null.
            HeroProgress newHero = AddHeroInternal(nextHero, oldHero);

            if (squadSlot >= 0)
            {
                Squad.SetHero(newHero, squadSlot);
            }

            Debug.Log("Changing rarity. Hero added: " + newHero.Settings.Id);

            Save();

            GameAnalyticsTracker.EvolveHero(heroSettings.Id, newHero.Settings.Id);

            // silent skips only the onHeroUpgrade callback; saves and analytics still happen.
            if (!silent)
            {
                onHeroUpgrade();
            }

            return newHero;
        }

        // =======================
        public bool CanUpgradeRarity(HeroSettings hero)
        {
            // False for null, or when BadHero rejects the upgrade target.
            return hero != null && !BadHero(hero.Id, hero.UpgradeTo);
        }

        // =======================
        private static bool BadHero(int fromHero, int toHero)
        {
            // No valid target when UpgradeTo is 0 or less, points at the hero itself, or names a
            // hero with no settings.
            return toHero <= 0 || toHero == fromHero ||
                   MultitonBehaviour<object, HeroSettings>.AllInstances.FirstOrDefault(h => h.Id == toHero) == null;
        }

        private HeroProgress RemoveHero(HeroSettings heroSettings, out int squadSlot)
        {
            // A squad hero is taken out of its slot; otherwise it is looked up in AllHeroes.
            // Either way it is removed from AllHeroes, and null is returned when it is in neither.
            squadSlot = Squad.GetSquadSlot(heroSettings.Id);
            HeroProgress heroToProcess;

            if (squadSlot >= 0)
            {
                heroToProcess = Squad.Heroes[squadSlot];
                Squad.RemoveHero(squadSlot);
            }
            else
            {
                heroToProcess = AllHeroes.FirstOrDefault((hero) => hero.Settings.Id == heroSettings.Id);
                if (heroToProcess == null)
                {
                    return null;
                }
            }
            AllHeroes.Remove(heroToProcess);
            return heroToProcess;
        }

        // =######################
        public int TransactionID
        {
            // The setter adds to the stored value rather than replacing it, then saves; the getter
            // wraps to 0 once the value reaches 50. Example: 48 plus 3 stores 51, and the next
            // read stores and returns 0.
            set
            {
                transactionID = transactionID + value;
                Save();
            }
            get
            {
                transactionID = (transactionID >= 50) ? 0 : transactionID;

                return transactionID;
            }
        }
    }
}
