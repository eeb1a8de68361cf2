/*
 * Values start at 1, so the default value 0 names no member.
 */
namespace Game.Settings {
    public enum RuneEnvironmentType {
        Block = 1,
        Wall = 2,
        Trash = 3,
        DarkCrystal = 4
    }
}
