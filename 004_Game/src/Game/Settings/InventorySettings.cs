/*
 * Singleton behaviour holding inventory page layout and the price of extra pages.
 */
using Game.Common;
using UnityEngine;

namespace Game.Settings
{
    /// <summary>
    /// Settings for inventory
    /// </summary>
    public sealed class InventorySettings : SingletonBehaviour<InventorySettings>
    {
        private int slotsPerPage = 16;
        public int SlotsPerPage { get { return this.slotsPerPage; } }

        private int basePagesCount = 1;
        public int BasePagesCount { get { return this.basePagesCount; } }

        private int[] pageCost = new[] { 15, 25, 35, 50 };
        public int GetPageCost(int index)
        {
            // Offsets the page index by the free base pages and clamps it, so with one base page
            // index 1 costs 15, index 3 costs 35 and index 9 costs 50.
            return this.pageCost[Mathf.Clamp(index - this.BasePagesCount, 0, this.pageCost.Length - 1)];
        }

        private int pagesOnScreen = 4;
        public int PagesOnScreen { get { return this.pagesOnScreen; } }
    }
}
