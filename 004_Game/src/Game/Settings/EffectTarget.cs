/*
 * Effect target kinds; Owner = 0 is the default value.
 */
namespace Game.Settings {
    public enum EffectTarget {
        Owner = 0,
        My_Squad = 1,
        Enemy_Squad = 2,
        Affected_Hero = 3,
        Any_Squad = 4,
        Target = 5
    }
}
