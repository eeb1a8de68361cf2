/*
 * A battle effect that reports its category and turn count and can be cancelled.
 */
namespace Game.Battle {
    public interface ICancellable {
        EffectType GetEffectType();
        int GetTurnsCount();
        void Cancel();
    }
}
