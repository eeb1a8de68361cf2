/*
 * Singleton component that holds the base and maximum squad sizes and the cost of each squad slot.
 */
using UnityEngine;

namespace Base
{
    /// <summary>
    /// Defines properties of squad that is grouped heroes team.
    /// </summary>
    public sealed class SquadSettings : SingletonBehaviour<SquadSettings>
    {
        #region PRIVATE FIELDS
        [SerializeField]
        private int baseSquadSize = 1;

        [SerializeField]
        private int maxSquadSize = 4;
        #endregion

        [SerializeField]
        private int[] slotCost;

        #region PUBLIC PROPERTIES
        public int BaseSquadSize => baseSquadSize;

        public int MaxSquadSize => maxSquadSize;
        #endregion

        #region PUBLIC METHODS
        public int GetSlotCost(int slot)
        {
            // Slots outside the array, or a null array, cost 0; with slotCost {0, 50, 120}, slot 2
            // returns 120 and slot 3 returns 0.
            return (slotCost != null && slot >= 0 && slot < slotCost.Length) ? slotCost[slot] : 0;
        }
        #endregion
    }
}
