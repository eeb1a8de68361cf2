/*
 * Holds the damage formula for the dark crystal obstacle and reports its type as DarkCrystal; the
 * formula is null until configured.
 */
using UnityEngine;

namespace Base
{
	public class RuneEnvironmentDarkCrystal : RuneEnvironment<RuneEnvironmentDarkCrystal>
	{
		private FormulaSettings formulaDamage;

		public FormulaSettings FormulaDamage
		{
			get { return formulaDamage; }
		}

		public override RuneEnvironmentType Type
		{
			get { return RuneEnvironmentType.DarkCrystal; }
		}
	}
}
