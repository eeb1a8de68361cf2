/*
 * Bomb bonus rune visual: its emergence and destroy times both come from BombRuneSettings, the
 * destroy time ignores destroyer and distance, and it plays its own activation sound key.
 */
namespace Game.Battle.Visual
{
    public class RuneBonusBombVisual : RuneBonusVisual
    {
        public override float GetEmergenceDuration()
        {
            var settings = SingletonMonoBehaviour<RuneAnimationSettings>.Instance.BombRuneSettings;
            return settings.ShowDuration;
        }

        public override float GetDestroyDuration(object destroyer, int distanceFromCenter)
        {
            return SingletonMonoBehaviour<RuneAnimationSettings>.Instance.BombRuneSettings.ActivationDuration;
        }

        protected override string ActivationSound
        {
            get { return "combat_activate_blow"; }
        }
    }
}
