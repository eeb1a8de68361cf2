/*
 * Event that carries only its type; AbilityEvents creates it with BATTLE_START.
 */
namespace Game.Battle
{
	public class FightBegunEvent : Event
	{
		public FightBegunEvent(global::Game.Settings.AbilityMechanics.EventType eventType) : base(eventType)
		{
		}
	}
}
