/*
 * Holds portal costs, a free attempt count and two delays, filled from JSON by field name. Cost,
 * gemCost and freeAttempts keep their initializers when keys are missing.
 */
using Game.Common;

namespace Game.Settings
{
    public sealed class PortalSettings : SingletonBehaviour<PortalSettings>
    {
        private int cost = 15;

        public int Cost
        {
            get
            {
                return cost;
            }
        }
        
        private int gemCost = 30;

        public int GemCost
        {
            get
            {
                return gemCost;
            }
        }

        private int freeAttempts = 3;

        public int FreeAttempts
        {
            get
            {
                return freeAttempts;
            }
        }

        /// <summary>
        /// Stored as long, so JSON integers beyond int range are kept; without a key both delays
        /// are 0.
        /// </summary>
        private long standardAttemptDelay;

        public long StandardAttemptDelay
        {
            get
            {
                return standardAttemptDelay;
            }
        }

        private long lastAttemptDelay;

        public long LastAttemptDelay
        {
            get
            {
                return lastAttemptDelay;
            }
        }
    }
}
