/*
 * Effect bound to HEAL whose heal formula is its ValueFormula.
 */
namespace Game.Settings
{
	[ClassByType("HEAL")]
	public class HealEffect : Effect
	{
		public FormulaSettings Heal => heal;
		public override FormulaSettings ValueFormula => heal;

		private FormulaSettings heal;
	}
}
