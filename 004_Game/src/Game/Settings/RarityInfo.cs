/*
 * Base for loadable info types that carry a rarity, defaulting to Common; the loader fills this
 * private field in subclasses by walking base classes.
 */
using Match3.Common;
using System;

namespace Game.Settings
{
    public abstract class RarityInfo<TypeName> : ImagedInfo<TypeName> where TypeName : RarityInfo<TypeName>
    {
        private Rarity rarity = Rarity.Common;

        protected RarityInfo()
        {
        }

        public int GetRarityIndex()
        {
            return GetRarityIndex(rarity);
        }

        /// <summary>
        /// Returns the position of r in Enum.GetValues, which sorts members by value; a value not
        /// defined in Rarity gives -1.
        /// </summary>
        public static int GetRarityIndex(Rarity r)
        {
            Array arr = Enum.GetValues(typeof(Rarity));
            int index = Array.IndexOf(arr, r);
            return index;
        }

        public Rarity Rarity
        {
            get
            {
                return rarity;
            }
        }
    }
}
