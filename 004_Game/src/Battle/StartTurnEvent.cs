/*
 * Carries the player whose turn begins, under START_TURN. Turn-start and bleeding mechanics
 * compare it with their owner's player.
 */
namespace Battle
{
    public class StartTurnEvent : Event
    {
        private Player activePlayer;

        public Player ActivePlayer
        {
            get { return activePlayer; }
        }

        public StartTurnEvent(Player activePlayer) : base(Base.AbilityMechanics.EventType.START_TURN)
        {
            this.activePlayer = activePlayer;
        }
    }
}
