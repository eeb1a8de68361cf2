/*
 * Carries the player whose turn finished. OnActiveAbilityUsedMechanics counts its duration down on
 * this event type.
 */
namespace Battle
{
    public class FinishTurnEvent : Event
    {
        private Player player;
        public Player Player
        {
            get { return player; }
        }

        public FinishTurnEvent(Player player) : base(Base.AbilityMechanics.EventType.FINISH_TURN)
        {
            this.player = player;
        }

        public bool WasPassiveDuringThisTurn(Player player)
        {
            return true;
        }
    }
}
