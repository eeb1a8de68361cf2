/*
 * Battle effect categories. Most come in Positive and Negative pairs, and Other = 0 is the
 * default.
 */
namespace Game.Battle {
    public enum EffectType {
        Other = 0,
        Bleeding = 1,
        Stun = 2,
        BlockAbilities = 3,
        ManaPositive = 4,
        ManaNegative = 5,
        AttackPositive = 6,
        AttackNegative = 7,
        DefencePositive = 8,
        DefenceNegative = 9
    }
}
