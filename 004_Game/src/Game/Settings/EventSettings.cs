/*
 * Describes one event record, including its bot battles, reward groups, entry requirements,
 * vulnerability bonus and expiration, as an Info subclass with nested plain data types. Every
 * value lives in a private field read through a getter, and nested Range, BattleInfo, HeroInfo,
 * ItemInfo and Group objects form a tree under Battles and Groups. Only the two expiration
 * properties compute anything: ExpirationDateUTC parses the stored string and ExpirationDate turns
 * that into Unix milliseconds.
 */
using System;
using Game.Common;
using Match3.Common;

namespace Game.Settings
{
    /// <summary>
    /// Contains info about event and its battle bots
    /// </summary>
    public class EventSettings : Info<EventSettings>
    {
        /// <summary>
        /// Range settings
        /// </summary>
        public sealed class Range<T> where T : struct
        {
            /// <summary>
            /// Both bounds start at default(T), so an unset Range&lt;int&gt; runs from 0 to 0.
            /// </summary>
            private T min = default(T);
            public T Min { get { return this.min; } }

            private T max = default(T);
            public T Max { get { return this.max; } }
        }

        /// <summary>
        /// Info about event battles (bots, teams, loot)
        /// </summary>
        public sealed class BattleInfo
        {
            /// <summary>
            /// Item info
            /// </summary>
            public sealed class ItemInfo
            {
                private ItemSettings settings;
                public ItemSettings Settings { get { return this.settings; } }

                /// <summary>
                /// Starts at int.MinValue rather than zero, so an unset value stays distinguishable
                /// from a real zero.
                /// </summary>
                private int currentValue = int.MinValue;
                public int CurrentValue { get { return this.currentValue; } }
            }

            /// <summary>
            /// Hero info
            /// </summary>
            public sealed class HeroInfo
            {
                private HeroSettings settings;
                public HeroSettings Settings { get { return this.settings; } }

                private int currentLevel;
                public int CurrentLevel { get { return this.currentLevel; } }

                /// <summary>
                /// Items has no initializer, so it is null unless data fills it.
                /// </summary>
                private ItemInfo[] items;
                public ItemInfo[] Items { get { return this.items; } }
            }

            /// <summary>
            /// Bots get the name Bot unless data supplies one.
            /// </summary>
            private string name = "Bot";
            public string Name { get { return this.name; } }

            private int grade;
            public int Grade { get { return this.grade; } }

            private int rank;
            public int Rank { get { return this.rank; } }

            private BotFlagType flagType;
            public BotFlagType Flag { get { return this.flagType; } }

            /// <summary>
            /// Heroes, like Battles and Groups, has no initializer and stays null when no data
            /// provides it, so code iterating it must allow for null.
            /// </summary>
            private HeroInfo[] heroes;
            public HeroInfo[] Heroes { get { return this.heroes; } }
        }

        /// <summary>
        /// Rewards grood for grades
        /// </summary>
        public sealed class Group
        {
            /// <summary>
            /// Each group holds a Range&lt;int&gt; of grades collected alongside its rewards and
            /// their description localization keys.
            /// </summary>
            private Range<int> gradesCollectedCondition;
            public Range<int> GradesCollectedCondition { get { return this.gradesCollectedCondition; } }

            private Reward[] rewards;
            public Reward[] Rewards { get { return this.rewards; } }

            private string[] rewardsDescrLocKey;
            public string[] RewardsDescrLocKey { get { return this.rewardsDescrLocKey; } }
        }

        /// <summary>
        /// EventId and Priority start at -1 rather than zero when unset.
        /// </summary>
        private int eventId = -1;
        public int EventId { get { return this.eventId; } }

        private EventType eventType;
        public EventType Type { get { return this.eventType; } }

        private int priority = -1;
        public int Priority { get { return this.priority; } }

        private bool isPeriodic;
        public bool IsPeriodic { get { return this.isPeriodic; } }

        /// <summary>
        /// Stored as text and parsed on every read; the empty default makes DateTime.Parse throw a
        /// FormatException from both date properties, as neither catches it.
        /// </summary>
        private string expirationDateUTC = string.Empty;
        public long ExpirationDate
        {
            get
            {
                // Subtracts the Unix epoch and truncates to whole milliseconds; for a UTC time of
                // 1970-01-02 00:00 the result is 86,400,000. The epoch value has unspecified Kind,
                // which subtraction ignores.
                return (long) (this.ExpirationDateUTC - new DateTime(1970, 1, 1)).TotalMilliseconds;
            }
        }

        public DateTime ExpirationDateUTC
        {
            get
            {
                // DateTime.Parse reads a string without zone info as local time and
                // ToUniversalTime then shifts it to UTC; a string with a zone is first turned into
                // local time and back, so both end as UTC.
                return DateTime.Parse(this.expirationDateUTC).ToUniversalTime();
            }
        }

        private string titleLocKey;
        public string TitleLocalizationKey { get { return this.titleLocKey; } }

        private string descrLocKey;
        public string DescriptionLocalizationKey { get { return this.descrLocKey; } }

        private string vulnerableDescrLocKey;
        public string VulnerableDescrLocKey { get { return this.vulnerableDescrLocKey; } }


        private bool isAttemptsConditionExists;
        public bool IsAttemptsConditionExists { get { return this.isAttemptsConditionExists; } }

        /// <summary>
        /// The product 1000 * 60 * 30 is 1,800,000, so the timer is kept in milliseconds.
        /// </summary>
        private long attemptTimer = 1000 * 60 * 30; // 30 minutes
        public long AttemptTimer { get { return this.attemptTimer; } }

        private bool isOnlyOneHeroForAllSquad;
        public bool IsOnlyOneHeroForAllSquad { get { return this.isOnlyOneHeroForAllSquad; } }

        private int damageIncreasingPercent;
        public int DamageIncreasingPercent { get { return this.damageIncreasingPercent; } }

        /// <summary>
        /// A long, so event health can exceed the int range.
        /// </summary>
        private long eventStartingHealth;
        public long EventStartingHealth { get { return this.eventStartingHealth; } }

        private int[] requireHeroes;
        public int[] RequireHeroes { get { return this.requireHeroes; } }

        private Range<int> requireRank;
        public Range<int> RequireRank { get { return this.requireRank; } }

        private string requireHeroesLocKey;
        public string RequireHeroesLocKey { get { return this.requireHeroesLocKey; } }

        private string requireRankLocKey;
        public string RequireRankLocKey { get { return this.requireRankLocKey; } }

        private Range<int> requireLevels;
        public Range<int> RequireLevels { get { return this.requireLevels; } }

        private Range<int> requireLevelsSum;
        public Range<int> RequireLevelsSum { get { return this.requireLevelsSum; } }

        /// <summary>
        /// Rarity is used as T, so it meets the struct constraint on Range; both ends start at its
        /// default value.
        /// </summary>
        private Range<Rarity> requireRarity;
        public Range<Rarity> RequireRarity { get { return this.requireRarity; } }

        private string requireLevelsLocKey;
        public string RequireLevelsLocKey { get { return this.requireLevelsLocKey; } }

        private string requireLevelsSumLocKey;
        public string RequireLevelsSumLocKey { get { return this.requireLevelsSumLocKey; } }

        private string requireRarityLocKey;
        public string RequireRarityLocKey { get { return this.requireRarityLocKey; } }

        private string realHeroesLocKey;
        public string RealHeroesLocKey { get { return this.realHeroesLocKey; } }

        private string realRankLocKey;
        public string RealRankLocKey { get { return this.realRankLocKey; } }

        private string realLevelsLocKey;
        public string RealLevelsLocKey { get { return this.realLevelsLocKey; } }

        private string realLevelsSumLocKey;
        public string RealLevelsSumLocKey { get { return this.realLevelsSumLocKey; } }

        private string realRarityLocKey;
        public string RealRarityLocKey { get { return this.realRarityLocKey; } }

        private string primaryImageName;
        public string PrimaryImageName { get { return this.primaryImageName; } }

        private string windowImageUrl;
        public string WindowImageUrl { get { return this.windowImageUrl; } }

        private HeroClass vulnerableClasses;
        public HeroClass VulnerableClasses { get { return this.vulnerableClasses; } }

        private int vulnerablePercent;
        public int VulnerablePercent { get { return this.vulnerablePercent; } }

        private BattleInfo[] battles;
        public BattleInfo[] Battles { get { return this.battles; } }

        private Group[] groups;
        public Group[] Groups { get { return this.groups; } }

        private bool isNeedKillBossForRewards;
        public bool IsNeedKillBossForRewards { get { return this.isNeedKillBossForRewards; } }
    }
}
