/*
 * Checks the owner's player's health fraction after every event, whatever its type. It applies the
 * effects each time the configured comparison holds, so the effects can be applied many times
 * while health stays on the matching side.
 */
using Game.Settings;

namespace Game.Battle
{
	public class OnHpLevelMechanics : AbilityMechanics
	{
		private Game.Settings.OnHpLevelMechanics	info;



		public OnHpLevelMechanics(Game.Settings.OnHpLevelMechanics info) : base (info)
		{
			this.info = info;
		}



		protected override void OnEvent (Event _event)
		{
			base.OnEvent (_event);

			if (HealthCondition)
				ApplyForEachEffect ( new HpLevelArgs ( Owner.Owner, CurrentHpLevel ) );
		}
		/// <summary>
		/// This is a fraction, not a percent: 30 of 120 health gives 0.25, so HealthPercent is
		/// compared on the same 0 to 1 scale.
		/// </summary>
		private double	CurrentHpLevel
		{
			get
			{
				return (double)this.Owner.Owner.Health/
					(double)this.Owner.Owner.HealthMax;
			}
		}
		private bool HealthCondition
		{
			get
			{
				double level = CurrentHpLevel;
				// EQUAL and NOT_EQUAL are not handled and give false.
				switch (info.HealthLevelType)
				{
					case Game.Settings.AbilityMechanics.CompareType.LESS:
						return level < info.HealthPercent;
					case Game.Settings.AbilityMechanics.CompareType.LESS_OR_EQUAL:
						return level <= info.HealthPercent;
					case Game.Settings.AbilityMechanics.CompareType.GREATER:
						return level > info.HealthPercent;
					case Game.Settings.AbilityMechanics.CompareType.GREATER_OR_EQUAL:
						return level >= info.HealthPercent;
				}
				return false;
			}
		}
	}
}
