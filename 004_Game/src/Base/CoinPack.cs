/*
 * Serializable coin pack with a default and a current amount, a rarity that starts as Common and
 * an image file name, plus a ToString that lists these values for debug output.
 */
using System;

namespace Base
{
    [Serializable]
    public class CoinPack
    {
        #region PRIVATE FIELDS
        private int defaultAmount;
        private int currentAmount;
        private Rarity rarity = Rarity.Common;
        private string imageFileName = string.Empty;
        #endregion

        #region PUBLIC PROPERTIES
        public int DefaultAmount => defaultAmount;

        /// <summary>
        /// Kept apart from DefaultAmount, so a pack can report a value that differs from its
        /// default amount.
        /// </summary>
        public int CurrentAmount => currentAmount;

        public Rarity Rarity => rarity;

        public string ImageFileName => imageFileName;
        #endregion

        #region PUBLIC METHODS
        public override string ToString()
        {
            return $"[defaultAmount]: {defaultAmount}, [currentAmount]: {currentAmount}, [rarity]: {rarity}, [imageFileName]: {imageFileName}";
        }
        #endregion
    }
}
