/*
 * On MANA_CHANGED for the owner hero, applies the effects with the new mana, the previous mana and
 * the maximum, then records the new value. An event that leaves mana equal to the last recorded
 * value is skipped.
 */
using System;
using Game.Settings;
using Match3.Common;
using Game.Common;

namespace Game.Battle
{
	public class OnManaChangeMechanics : AbilityMechanics
	{
		private Game.Settings.OnManaChangeMechanics	info;
		/// <summary>
		/// Int32.MaxValue lets the first event fire, and that event reports Int32.MaxValue as its
		/// previous value.
		/// </summary>
		private int lastValue = Int32.MaxValue;



		public OnManaChangeMechanics(Game.Settings.OnManaChangeMechanics info) : base (info)
		{
			this.info = info;
		}



		protected override void OnEvent (Event _event)
		{
			if (_event.EventType != Game.Settings.AbilityMechanics.EventType.MANA_CHANGED) return;

			ManaChangedEvent manaEvent = (ManaChangedEvent)_event;
			if (manaEvent.Owner != Owner) return;
			if (Owner.Mana == lastValue) return;

			AbilityMechanicsArgs args = new ManaChangeArgs ( Owner,
				Owner.Mana, lastValue, Owner.ManaMax );

			ApplyForEachEffect ( args );
			lastValue = Owner.Mana;
		}
	}
}
