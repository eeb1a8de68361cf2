/*
 * Event sent on any mana gain, spend or deprive, carrying only the affected hero.
 */
namespace Game.Battle
{
    public class ManaChangedEvent : Event
    {
	    private Hero owner;

	    public Hero Owner { get { return owner; } }
    
	    public ManaChangedEvent(Hero owner) : 
            base(global::Game.Settings.AbilityMechanics.EventType.MANA_CHANGED)
	    {
		    this.owner = owner;
	    }
    }
}
