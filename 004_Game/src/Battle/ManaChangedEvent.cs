/*
 * Carries the hero whose mana changed, tagged MANA_CHANGED for subscribed mechanics.
 */
namespace Battle
{
    public class ManaChangedEvent : Event
    {
        private Hero owner;
        public Hero Owner
        {
            get { return owner; }
        }

        public ManaChangedEvent(Hero owner) : base(Base.AbilityMechanics.EventType.MANA_CHANGED)
        {
            this.owner = owner;
        }
    }
}
