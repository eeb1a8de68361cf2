/*
 * Holds inventory layout and paid-page pricing on a SingletonBehaviour: slots per page, how many
 * base pages there are, page prices, and how many pages show at once.
 */
using Match3;
using UnityEngine;

namespace Base
{
    public sealed class InventorySettings : SingletonBehaviour<InventorySettings>
    {
        private int slotsPerPage = 16;

        private int basePagesCount = 1;

        private int[] pageCost = new int[] { 15, 25, 35, 50 };

        private int pagesOnScreen = 4;

        public int SlotsPerPage
        {
            get { return slotsPerPage; }
        }

        public int BasePagesCount
        {
            get { return basePagesCount; }
        }

        /// <summary>
        /// Subtracts the base pages and clamps the result into the price table. With 1 base page,
        /// index 0 or 1 costs 15, index 3 costs 35, and index 10 clamps to the last entry, 50.
        /// pageCost must not be empty, or the upper clamp bound becomes -1.
        /// </summary>
        public int GetPageCost(int index)
        {
            return pageCost[Mathf.Clamp(index - BasePagesCount, 0, pageCost.Length - 1)];
        }

        public int PagesOnScreen
        {
            get { return pagesOnScreen; }
        }
    }
}
