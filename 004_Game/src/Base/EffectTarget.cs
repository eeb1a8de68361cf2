/*
 * Effect target choices numbered 0 to 4 in listed order, with Owner as 0 and therefore the default
 * value.
 */
namespace Base
{
    public enum EffectTarget
    {
        Owner,
        My_Squad,
        Enemy_Squad,
        Affected_Hero,
        Any_Squad
    }

}
