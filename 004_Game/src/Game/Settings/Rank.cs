/*
 * One entry of the rank table, with glory, icon, title and an optional reward filled from JSON by
 * field name.
 */
using Game.Common;

namespace Game.Settings
{
    public sealed class Rank
    {
        public Rank()
        {

        }

        private int glory;
        public int Glory
        {
            get
            {
                return glory;
            }
        }

        private int icon;

        public int Icon
        {
            get
            {
                return icon;
            }
        }

        private int title;

        public int Title
        {
            get
            {
                return title;
            }
        }

        private Reward reward;

        public Reward Reward
        {
            get
            {
                return reward;
            }
        }

        /// <summary>
        /// Returns 0 when no reward was set, otherwise the reward's Gold; GetDiamond works the same
        /// way for Diamond. A reward given as an id is null until references are resolved.
        /// </summary>
        public int GetGold(int grade)
        {
            if (reward == null)
            {
                return 0;
            }
            int gold = reward.Gold;
            return gold;
        }

        public int GetDiamond(int grade)
        {
            if (reward == null)
            {
                return 0;
            }
            int diamond = reward.Diamond;
            return diamond;
        }
    }
}
