/*
 * Loaded reward description with item and hero arrays plus soft currency, glory, squad slots and
 * max turns, where -1 means the value was not given. Array elements given as ids are filled after
 * all assets are parsed.
 */
namespace Base
{
    public sealed class Reward
    {
        // items
        private ItemSettings[] items;

        // heroes
        private HeroSettings[] heroes;
        
        private int maxTurns = -1;
        private int glory = -1;
        private int soft = -1;
        private int squadSlots = -1;

        public Reward()
        {}
        
        public int SoftCurrency { get { return soft; } }
        public int Glory { get { return glory; } }
        public int SquadSlots { get { return squadSlots; } }

        public ItemSettings[] Items { get { return items; } }
        public HeroSettings[] Heroes { get { return heroes; } }
        
        public int MaxTurns { get { return maxTurns; } }

        /// <summary>
        /// Passes soft currency, glory, squad slots, items and heroes to Local.Reward; maxTurns is
        /// not passed on.
        /// </summary>
        public Local.Reward AsLocalReward()
        {
            return new Local.Reward(this.soft, this.glory, this.squadSlots, this.items, this.heroes);
        }
    }
}
