/*
 * Game event kinds; Unknown = 0 is the default value.
 */
namespace Game.Settings {
    public enum EventType {
        Unknown = 0,
        Bank = 1,
        BigBoss = 2,
        Invasion = 3,
        PvP = 4,
        UniqueSku = 5
    }
}
