/*
 * Lists hero ids for one pool, loaded from the JSON key heroes; the constructor logs every
 * instance created, including each one the loader builds.
 */
using Game.Common;
using System.Collections.Generic;
using System.Linq;

namespace Game.Settings
{
    public class pvpPool : Info<pvpPool>
    {
        private int[] heroes;

        public pvpPool()
        {
            Debug.Log("[DEBUG]:pvpPool - constructor");
        }

        /// <summary>
        /// Returns a new list on each call, so edits to it do not reach heroes; it throws
        /// ArgumentNullException when heroes was never loaded.
        /// </summary>
        public List<int> Heroes
        {
            get
            {
                return heroes.ToList();
            }
        }

        /// <summary>
        /// Joins ids with commas, so heroes 3 and 8 give a tab, then [heroes]: 3, 8.
        /// </summary>
        public override string ToString()
        {
            return string.Format("\t[heroes]: {0}", ListToString(Heroes));
        }

        private string ListToString<T>(List<T> list)
        {
            return list.Aggregate(string.Empty, 
                (a, b) => a = a + (a == string.Empty ? string.Empty : ", ") + b.ToString());
        }
    }
}
