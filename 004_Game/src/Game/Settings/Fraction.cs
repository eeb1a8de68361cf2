/*
 * Values start at 1, so default(Fraction) is 0 and names no member.
 */
namespace Game.Settings {
    public enum Fraction {
        None = 1,
        Imperian = 2,
        All = -1
    }
}
