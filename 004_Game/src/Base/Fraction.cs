/*
 * Fraction codes start at 1, and All is -1, so a default value of 0 matches no member.
 */
namespace Base
{
    public enum Fraction
    {
        None = 1,
        Imperian = 2,
        All = -1
    }

}
