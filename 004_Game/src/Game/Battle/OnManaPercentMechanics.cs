/*
 * Watches whether the owner's mana is at or above a percentage of its maximum, with the percentage
 * computed by formula on each MANA_CHANGED event for the owner. Crossing upward applies the
 * effects; crossing downward cancels them. No action is taken while mana stays on the same side.
 */
using Game.Settings;
using Local;
using Game.Common;

namespace Game.Battle
{
	public class OnManaPercentMechanics : AbilityMechanics
	{
		private Game.Settings.OnManaPercentMechanics	info;
		/// <summary>
		/// Starts false, so an early event that finds the level not reached does nothing.
		/// </summary>
		private bool					manaLevelWasReached;



		public OnManaPercentMechanics(Game.Settings.OnManaPercentMechanics info) : base (info)
		{
			this.info = info;
		}



		protected override void OnEvent (Event _event)
		{
			if (_event.EventType != Game.Settings.AbilityMechanics.EventType.MANA_CHANGED) return;

			ManaChangedEvent manaEvent = (ManaChangedEvent)_event;
			if (manaEvent.Owner != Owner) return;

			Formula percentFormula = FormulaManager.GetFormula ( info.ManaPercent,
				Owner.Info, Owner, null, null, item );
			float percent = percentFormula.Value;

			// With ManaMax 80 and a percent of 25, the threshold is 20; mana of 20 counts as
			// reached.
			bool manaLevelReached = Owner.Mana >= (double)Owner.ManaMax * percent/100.0;
			if (manaLevelReached == manaLevelWasReached) return;

			manaLevelWasReached = manaLevelReached;

			if (manaLevelReached)
			{
				AbilityMechanicsArgs args = new ManaPercentArgs ( Owner, Owner.Mana,
					Owner.ManaMax, manaLevelReached );
				ApplyForEachEffect ( args );
			}
			else
			{
				foreach (Effect effect in base.Effects)
					effect.Cancel();
			}
		}
	}
}
