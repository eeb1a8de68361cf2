/*
 * Lets the base class handle each event, then applies the effects with BattleStartArgs whenever
 * the event is BATTLE_START.
 */
using Game.Settings;

namespace Game.Battle
{
	public class OnBattleStartMechanics : AbilityMechanics
	{
		private Game.Settings.OnBattleStartMechanics		info;



		public OnBattleStartMechanics(Game.Settings.OnBattleStartMechanics info) : base (info)
		{
			this.info = info;
		}



		protected override void OnEvent (Event _event)
		{
			base.OnEvent (_event);
			if (_event.EventType == Game.Settings.AbilityMechanics.EventType.BATTLE_START)
				ApplyForEachEffect ( new BattleStartArgs() );
		}
	}
}
