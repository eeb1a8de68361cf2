/*
 * Two portal kinds; Gold = 0 is the default value.
 */
namespace Game.Settings {
    public enum PortalType {
        Gold = 0,
        Gem = 1
    }
}
