/*
 * Item display styles; Standard = 0 is the default value.
 */
namespace Game.Settings {
    public enum ItemAppearance {
        Standard = 0,
        Big = 1,
        Text = 2
    }
}
