/*
 * Records a batch of destroyed runes: the player credited, their color and how many.
 * ChargeOnRunesDestroyedMechanics adds to its charge from Amount when Color matches, so one event
 * can stand for several runes.
 */
using Match3.Mechanics.Common;

namespace Battle
{
    public class RunesDestroyedEvent : Event
    {
        private Player aggressor;
        private Match3.Mechanics.Common.HeroClass color;
        private int amount;
        public Player Aggressor
        {
            get { return aggressor; }
        }

        public Match3.Mechanics.Common.HeroClass Color
        {
            get { return color; }
        }

        public int Amount
        {
            get { return amount; }
        }

        public RunesDestroyedEvent(Player aggressor, Match3.Mechanics.Common.HeroClass color, int amount)
            : base(Base.AbilityMechanics.EventType.RUNES_DESTROYED)
        {
            this.aggressor = aggressor;
            this.color = color;
            this.amount = amount;
        }
    }
}
