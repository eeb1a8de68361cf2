/*
 * Carries the player for SWITCH_TURN. ActiveContinuousMechanics counts durations down on this
 * event.
 */
namespace Battle
{
    public sealed class SwitchTurnEvent : Event
    {
        public SwitchTurnEvent(Player player) : base(Base.AbilityMechanics.EventType.SWITCH_TURN)
        {
            Player = player;
        }

        public Player Player { get; private set; }
    }
}
