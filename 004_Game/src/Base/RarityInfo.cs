/*
 * Abstract base that adds a rarity, Common by default, to imaged loaded records.
 */
namespace Base
{
    public abstract class RarityInfo<TypeName> : ImagedInfo<TypeName> where TypeName : RarityInfo<TypeName>
    {
        private Rarity rarity = Rarity.Common;

        protected RarityInfo()
        {}
        
        public Rarity Rarity { get { return rarity; } }
    }
}
