/*
 * Faction values numbered 0 to 10. They are plain values, not bit flags: Pirates = 3 equals
 * Pigmans | Undead.
 */
namespace Game.Settings {
    public enum BotFlagType {
        Brigants = 0,
        Pigmans = 1,
        Undead = 2,
        Pirates = 3,
        Fishmans = 4,
        Drowned = 5,
        Robots = 6,
        Salamanders = 7,
        Demons = 8,
        Dwarfs = 9,
        Trolls = 10
    }
}
