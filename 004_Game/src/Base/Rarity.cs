/*
 * Rarity tiers as single-bit values 1, 2, 4 and 8, so they can be combined with bitwise OR; none
 * of them is 0.
 */
namespace Base
{
    public enum Rarity
    {
        Common = 1 << 0,
        Rare = 1 << 1,
        Epic = 1 << 2,
        Legendary = 1 << 3
    }

}
