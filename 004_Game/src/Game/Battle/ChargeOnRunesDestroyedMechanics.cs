/*
 * Builds up charge from rune-destruction events of one configured color and fires this ability's
 * effects once the charge passes a configured level. After firing, the charge resets to zero.
 */
using Match3.Runes;
using Match3.Common;

using Game.Settings;

namespace Game.Battle
{
	public class ChargeOnRunesDestroyedMechanics : AbilityMechanics
	{
		private Game.Settings.ChargeOnRunesDestroyedMechanics	info;
		private int								currentChargeLevel;



		public ChargeOnRunesDestroyedMechanics(Game.Settings.ChargeOnRunesDestroyedMechanics info) : base (info)
		{
			this.info = info;
		}



		protected override void OnEvent (Event _event)
		{
			base.OnEvent (_event);
			if (_event.EventType != Game.Settings.AbilityMechanics.EventType.RUNES_DESTROYED) return;

			RunesDestroyedEvent runesDestroyedEvent = (RunesDestroyedEvent)_event;

			if (runesDestroyedEvent.Color != info.Color)
				return;

			// Integer division drops the remainder of each event. With 7 runes destroyed and
			// RuneAmountPerOnePoint 3, the charge grows by 2, and the leftover rune is not carried
			// over.
			this.currentChargeLevel += runesDestroyedEvent.Amount/this.info.RuneAmountPerOnePoint;

			// The test is strictly greater. With EffectLevel 5, a charge of 5 keeps waiting; a
			// charge of 6 fires with 6 as the level passed to the effects.
			if (this.currentChargeLevel > this.info.EffectLevel)
			{
				ApplyForEachEffect ( new ChargeOnRuneDestructionArgs (info.Color,
					currentChargeLevel ) );
				this.currentChargeLevel = 0;
			}
		}
	}
}
