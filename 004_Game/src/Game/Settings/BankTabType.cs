/*
 * Bank tab kinds; Coins = 0 is the default value.
 */
namespace Game.Settings {
    public enum BankTabType {
        Coins = 0,
        Diamonds = 1,
        Special = 2
    }
}
