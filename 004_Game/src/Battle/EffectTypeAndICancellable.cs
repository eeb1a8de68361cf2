/*
 * Lists the effect categories and declares ICancellable. Through it an effect reports its
 * EffectType and a turn count, and can be cancelled.
 */
using Base;

namespace Battle
{
    public enum EffectType
    {
        Other,
        Bleeding,
        Stun,
        BlockAbilities,
        ManaPositive,
        ManaNegative,
        AttackPositive,
        AttackNegative,
        DefencePositive,
        DefenceNegative
    }

    public interface ICancellable
    {
        EffectType GetEffectType();
        int GetTurnsCount();
        void Cancel();
    }
}
