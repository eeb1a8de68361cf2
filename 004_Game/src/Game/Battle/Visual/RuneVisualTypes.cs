/*
 * Rune visual kinds; Base = 0 is the default value.
 */
namespace Game.Battle.Visual {
    public enum RuneVisualTypes {
        Base = 0,
        Line = 1,
        Bomb = 2,
        Super = 3
    }
}
