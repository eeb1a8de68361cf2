/*
 * Read-only holder for a battle's description, replica, hero and slot, where empty texts read as
 * an ellipsis and slot defaults to -1.
 */
using UnityEngine;

namespace Local
{
    public sealed class BattleDescription
    {
        private string description = null;
        private string replica = null;
        private string hero = null;
        private int slot = -1;

        #region PROPERTIES

        /// <summary>
        /// Null and empty both map to "...", so callers never receive an empty text.
        /// </summary>
        public string Description { get { return string.IsNullOrEmpty(description) ? "..." : description; } }
        public string Replica { get { return string.IsNullOrEmpty(replica) ? "..." : replica; } }
        public string Hero { get { return hero; } }
        public int Slot { get { return slot; } }

        #endregion
    }
}
