/*
 * Common to Legendary are single bits 1, 2, 4 and 8; the default value 0 names no member.
 */
namespace Game.Settings {
    public enum Rarity {
        Common = 1,
        Rare = 2,
        Epic = 4,
        Legendary = 8,
        None = 22
    }
}
