/*
 * All = -1 has every bit set, so it covers each other value.
 */
namespace Game.Settings {
    public enum EarnType {
        None = 0,
        SoftCurrency = 1,
        HardCurrency = 2,
        Instance = 4,
        Chest = 8,
        All = -1
    }
}
