/*
 * On each RUNES_DESTROYED event of the configured color, applies the effects with that color and
 * the amount, whoever destroyed the runes.
 */
using Game.Settings;
using Match3.Common;
using Game.Common;

namespace Game.Battle
{
	public class OnRuneDestroyedMechanics : AbilityMechanics
	{
		private Game.Settings.OnRuneDestroyedMechanics	info;



		public OnRuneDestroyedMechanics(Game.Settings.OnRuneDestroyedMechanics info) : base (info)
		{
			this.info = info;
		}



		protected override void OnEvent (Event _event)
		{
			base.OnEvent (_event);
			if (_event.EventType != Game.Settings.AbilityMechanics.EventType.RUNES_DESTROYED) return;

			RunesDestroyedEvent runeEvent = (RunesDestroyedEvent)_event;
			if (info.Color == runeEvent.Color)
			{
				ApplyForEachEffect ( new RunesDestroyedArgs ( info.Color,
					runeEvent.Amount ) );
			}
		}
	}
}
