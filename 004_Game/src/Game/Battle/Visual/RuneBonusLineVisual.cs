/*
 * Line bonus rune visual: its emergence and destroy times come from LineRuneSettings, whatever the
 * destroyer or distance, and its sound key is the same as the base default.
 */
namespace Game.Battle.Visual
{
    public class RuneBonusLineVisual : RuneBonusVisual
    {
        public override float GetEmergenceDuration()
        {
            var settings = SingletonMonoBehaviour<RuneAnimationSettings>.Instance.LineRuneSettings;
            return settings.ShowDuration;
        }

        public override float GetDestroyDuration(object destroyer, int distanceFromCenter)
        {
            return SingletonMonoBehaviour<RuneAnimationSettings>.Instance.LineRuneSettings.ActivationDuration;
        }

        protected override string ActivationSound
        {
            get { return "combat_activate_bonus"; }
        }
    }
}
