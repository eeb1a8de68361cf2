/*
 * Describes one weighted pool of portal rewards. Each entry in items pairs an id with a weight;
 * Initialize turns the weights into running start offsets, and RandomItem draws an id against
 * those offsets. AddHero can append heroes of the pool's rarity to a Heroes pool, but draws see
 * them only after Initialize runs again. MakeCopy gives an independent copy that includes the
 * computed offsets.
 */
using Match3.Common;
using System;
using Game.Common;

namespace Game.Settings
{
    public sealed class PortalPoolSettings : Info<PortalPoolSettings>
    {
        private PoolType type;
        private Rarity rarity = Rarity.Common;
        private int chance;
        private PortalType typePortal;
        private PortalItem[] items = new PortalItem[0];

        /// <summary>
        /// Computed by Initialize rather than read from JSON, because the loader skips Ignore
        /// fields.
        /// </summary>
        [Ignore]
        private int totalChance;
        [Ignore]
        private PortalItem[] chancedItems;

        public PoolType Type
        {
            get
            {
                return type;
            }
        }

        public PortalType TypePortal
        {
            get
            {
                return typePortal;
            }
        }

        public Rarity Rarity
        {
            get
            {
                return rarity;
            }
        }

        public int Chance
        {
            get
            {
                return chance;
            }
        }

        /// <summary>
        /// Returns -1 before Initialize or for an empty pool. Each entry's Chance holds its start
        /// offset, so weights 10, 30 and 60 give offsets 0, 10 and 40 with a total of 100. A draw
        /// of 25 passes offset 10 and stops at 40, returning the second item; a draw of 70 falls
        /// through to the last.
        /// </summary>
        public int RandomItem
        {
            get
            {
                if (chancedItems == null || chancedItems.Length == 0)
                {
                    return -1;
                }

                int val = Match3.Random.Range(0, totalChance);

                for (int i = 1, count = chancedItems.Length; i < count; i++)
                {
                    if (chancedItems[i].Chance > val)
                    {
                        return chancedItems[i - 1].Id;
                    }
                }

                return chancedItems[chancedItems.Length - 1].Id;
            }
        }

        /// <summary>
        /// Does nothing unless this is a Heroes pool, the hero has the pool's rarity and its id is
        /// not yet present; otherwise the array grows by one, with the hero's ChanceInPortal as
        /// weight.
        /// </summary>
        public void AddHero(HeroSettings hero)
        {
            if (type != PoolType.Heroes || hero == null || hero.Rarity != rarity)
            {
                return;
            }

            foreach (PortalItem portalItem in items)
            {
                if (portalItem.Id == hero.Id)
                {
                    return;
                }
            }

            Array.Resize(ref items, items.Length + 1);
            items[items.Length - 1] = new PortalItem(hero.Id, hero.ChanceInPortal);
        }

        /// <summary>
        /// Each offset is the sum of all earlier weights, so this must run after the last AddHero
        /// for new heroes to be drawn.
        /// </summary>
        public void Initialize()
        {
            chancedItems = new PortalItem[items.Length];
            totalChance = 0;
            for (int i = 0, count = items.Length; i < count; i++)
            {
                chancedItems[i] = new PortalItem(items[i].Id, totalChance);
                totalChance += items[i].Chance;
            }
        }

        /// <summary>
        /// Copies items and chancedItems element by element into new PortalItem objects, so the
        /// copy shares no entries with this pool.
        /// </summary>
        public PortalPoolSettings MakeCopy()
        {
            PortalPoolSettings poolSettings = new PortalPoolSettings
            {
                chance = this.chance,
                rarity = this.rarity,
                totalChance = this.totalChance,
                type = this.type,
                typePortal = this.typePortal,
                items = new PortalItem[this.items.Length]
            };

            for (int i = 0, count = this.items.Length; i < count; i++)
            {
                poolSettings.items[i] = items[i] == null ? null : items[i].MakeCopy();
            }

            if (this.chancedItems != null)
            {
                poolSettings.chancedItems = new PortalItem[this.chancedItems.Length];
                for (int i = 0, count = this.chancedItems.Length; i < count; i++)
                {
                    poolSettings.chancedItems[i] = chancedItems[i] == null ? null : chancedItems[i].MakeCopy();
                }
            }
            else
            {
                poolSettings.chancedItems = null;
            }

            return poolSettings;
        }

        public enum PoolType
        {
            Heroes, Items
        }

        /// <summary>
        /// The private parameterless constructor lets the loader create entries from JSON, where
        /// the id key is pid and the weight key is chance.
        /// </summary>
        public sealed class PortalItem
        {
            private int chance;
            private int pid = -1;

            private PortalItem()
            {
            }

            public PortalItem(int id, int chance)
            {
                pid = id;
                this.chance = chance;
            }

            public int Id
            {
                get
                {
                    return pid;
                }
            }

            public int Chance
            {
                get
                {
                    return chance;
                }
            }

            public PortalItem MakeCopy()
            {
                return new PortalItem(pid, chance);
            }
        }

        /// <summary>
        /// Compares each item's id as text with ID and logs every comparison; it uses this pool
        /// when no other is passed, so ID "12" matches an item with id 12.
        /// </summary>
        public bool ContainsID(string ID = "", PortalPoolSettings pool = null)
        {
            pool = pool ?? this;
            for (int i = 0; i < pool.items.Length; i++)
            {
                if (pool.items[i].Id.ToString() == ID)
                {
                    Debug.Log("TYTYTYT " + pool.items[i].Id.ToString() + " Looking for " + ID);
                    return true;
                }
                else
                {
                    Debug.Log("TYTYTYT " + pool.items[i].Id.ToString() + " Looking for " + ID);
                }
            }
            return false;
        }

        
    }
}
