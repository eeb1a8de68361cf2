/*
 * Applies its effects with empty BattleStartArgs whenever a BATTLE_START event arrives. It keeps
 * no state, so a repeated event applies them again.
 */
namespace Battle
{
    public class OnBattleStartMechanics : AbilityMechanics
    {
        private Base.OnBattleStartMechanics info;
        public OnBattleStartMechanics(Base.OnBattleStartMechanics info) : base(info)
        {
            this.info = info;
        }

        protected override void OnEvent(Event @event)
        {
            base.OnEvent(@event);
            if (@event.EventType == Base.AbilityMechanics.EventType.BATTLE_START)
            {
                ApplyForEachEffect(new BattleStartArgs());
            }
        }
    }
}
