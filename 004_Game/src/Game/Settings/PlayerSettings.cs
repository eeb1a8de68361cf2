/*
 * Holds player-wide tuning values filled from JSON by the settings loader. The JSON keys are the
 * field names, and each field keeps its initializer when its key is missing. Class-typed fields
 * such as formulaGrade and winstrickDamage can be given inline as objects or as integer ids. Ids
 * are resolved only after all settings are parsed.
 */
using Match3.Common;
using Game.Common;

namespace Game.Settings
{
    public sealed class PlayerSettings : SingletonBehaviour<PlayerSettings>
    {
        private int maxRank = 99;
        private FormulaSettings formulaGrade;
        /// <summary>
        /// Each element is parsed as a Rank object; an integer element is taken as an id instead
        /// and filled in after loading.
        /// </summary>
        private Rank[] rank;

        public Rank[] Rank
        {
            get
            {
                return rank;
            }
        }

        /// <summary>
        /// Counts loaded rank entries; because rank has no initializer, this throws
        /// NullReferenceException when no rank list was given.
        /// </summary>
        public int MaxRank
        {
            get
            {
                return rank.Length;
            }
        }

        public FormulaSettings FormulaGrade
        {
            get
            {
                return formulaGrade;
            }
        }

        private int maxLifes = 5;

        public int MaxLifes
        {
            get
            {
                return maxLifes;
            }
        }

        private int lifeCost = 15;

        public int LifeCost
        {
            get
            {
                return lifeCost;
            }
        }

        private int lifesTimer = 300;

        public int LifesTimer
        {
            get
            {
                return lifesTimer;
            }
        }

        private double pvpWinExpMult;

        public double PvpWinExpMult
        {
            get
            {
                return pvpWinExpMult;
            }
        }

        private double pvpLoseExpMult;

        public double PvpLoseExpMult
        {
            get
            {
                return pvpLoseExpMult;
            }
        }

        private double pvpWinGlory;

        public double PvpWinGlory
        {
            get
            {
                return pvpWinGlory;
            }
        }

        private int pvpWinSoftMoney;

        public int PvpWinSoftMoney
        {
            get
            {
                return pvpWinSoftMoney;
            }
        }

        private int winstrickMin;

        public int WinstrickMin
        {
            get
            {
                return winstrickMin;
            }
        }

        private int winstrickMax;

        public int WinstrickMax
        {
            get
            {
                return winstrickMax;
            }
        }

        /// <summary>
        /// Holds seven defaults. The getter hands out this array itself, so changes made by callers
        /// alter the settings.
        /// </summary>
        private float[] winstrickTimer = { 10f, 9f, 8f, 7f, 6f, 5f, 4f };

        public float[] WinstrickTimer
        {
            get
            {
                return winstrickTimer;
            }
        }

        /// <summary>
        /// Filled from an inline object or from an integer id resolved after loading; it stays null
        /// if the key is missing.
        /// </summary>
        private ChangeDamageMultiplierEffect winstrickDamage;

        public ChangeDamageMultiplierEffect WinstrickDamage
        {
            get
            {
                return winstrickDamage;
            }
        }

        private int manaPerRune = 5;

        public int ManaPerRune
        {
            get
            {
                return manaPerRune;
            }
        }

        private int nonColorCombinationMana = 1;

        public int NonColorCombinationMana
        {
            get
            {
                return nonColorCombinationMana;
            }
        }

        private int pvpActivationCostLifes = 1;

        public int PvpActivationCostLifes
        {
            get
            {
                return pvpActivationCostLifes;
            }
        }

        private int pvpSkipEnemyCost = 100;

        public int PvpSkipEnemyCost
        {
            get
            {
                return pvpSkipEnemyCost;
            }
        }

        /// <summary>
        /// JSON keys must use these field names, which differ from the property names; for example,
        /// the key for EventAttempsProductId is eventAdditionalAttempsInAppProductId.
        /// </summary>
        private string eventAdditionalAttempsInAppProductId = "events_additional_attemps_id";
        private string treasurySlotInAppProductId = "com.elsarex.treasury_slot";
        private string starterPackProductId = "com.elsarex.event_1";
        private string restoreLifesProductId = "com.elsarex.hp.life_restore";
        private string notEnoughCoinsProductId = "com.elsarex.hp.gold01";
        private string notEnoughDiamondsProductId = "com.elsarex.hp.gem02";

        public string EventAttempsProductId
        {
            get
            {
                return eventAdditionalAttempsInAppProductId;
            }
        }

        public string TreasurySlotProductId
        {
            get
            {
                return treasurySlotInAppProductId;
            }
        }

        public string StarterPackProductId
        {
            get
            {
                return starterPackProductId;
            }
        }

        public string RestoreLifesProductId
        {
            get
            {
                return restoreLifesProductId;
            }
        }

        public string NotEnoughCoinsProductId
        {
            get
            {
                return notEnoughCoinsProductId;
            }
        }

        public string NotEnoughDiamondsProductId
        {
            get
            {
                return notEnoughDiamondsProductId;
            }
        }

        private int eventAttemptsByAds = 1;

        public int EventAttemptsByAds
        {
            get
            {
                return eventAttemptsByAds;
            }
        }

        private int eventAttemptsByInApp = 3;

        public int EventAttemptsByInApp
        {
            get
            {
                return eventAttemptsByInApp;
            }
        }

        private int adsWatchCountMin = 7;

        public int AdsWatchCountMin
        {
            get
            {
                return adsWatchCountMin;
            }
        }

        private int adsWatchCountMax = 9;

        public int AdsWatchCountMax
        {
            get
            {
                return adsWatchCountMax;
            }
        }

        private long adsWatchCountResetTime = 86400000L;

        public long AdsWatchCountResetTime
        {
            get
            {
                return adsWatchCountResetTime;
            }
        }
    }
}
