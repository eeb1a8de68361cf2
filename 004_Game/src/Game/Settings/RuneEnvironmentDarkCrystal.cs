/*
 * Singleton holding the dark crystal damage formula assigned in the inspector. Type reports
 * DarkCrystal.
 */
using Game.Common;
using Game.Settings;
using UnityEngine;

namespace Game.Settings
{
	public class RuneEnvironmentDarkCrystal : RuneEnvironment<RuneEnvironmentDarkCrystal>
	{
		[UnityEngine.SerializeField] private FormulaSettings formulaDamage;

		public FormulaSettings FormulaDamage { get { return formulaDamage; } }
		public override RuneEnvironmentType Type { get { return RuneEnvironmentType.DarkCrystal; } }
	}
}
