/*
 * Overrides ManaCost with a configured formula, so this mechanics and every continuous one built
 * on it are active once that formula is set.
 */
using Game.Common;
using Match3.Common;

namespace Game.Settings
{
	[ClassByType("ON_ACTIVATE_INSTANT_ABILITY")]
	public class OnActivateInstantAbilityMechanics : AbilityMechanics
	{
		public override FormulaSettings ManaCost => manaCost;
		public int Cooldown => cooldown;

		#region Private members

		private FormulaSettings manaCost;
		private int cooldown;
		#endregion //Private members
	}
}
