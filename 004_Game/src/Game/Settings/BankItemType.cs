/*
 * Bank item categories numbered 0 to 6; Heroes is the default.
 */
namespace Game.Settings {
    public enum BankItemType {
        Heroes = 0,
        Items = 1,
        CoinPacks = 2,
        Boosters = 3,
        Premiums = 4,
        DiamondPacks = 5,
        Slots = 6
    }
}
