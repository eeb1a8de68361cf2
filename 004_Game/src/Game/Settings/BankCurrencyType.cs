/*
 * Bank currency kinds; Money = 0 is the default value.
 */
namespace Game.Settings {
    public enum BankCurrencyType {
        Money = 0,
        Coin = 1,
        Diamond = 2
    }
}
