/*
 * Carries a newly created rune under RUNE_CREATED, so subscribed mechanics can inspect its kind.
 */
using Match3.Mechanics.Runes;

namespace Battle
{
    public class RuneCreatedEvent : Event
    {
        private Rune rune;
        public Rune Rune
        {
            get { return rune; }
        }

        public RuneCreatedEvent(Rune rune) : base(Base.AbilityMechanics.EventType.RUNE_CREATED)
        {
            this.rune = rune;
        }
    }
}
