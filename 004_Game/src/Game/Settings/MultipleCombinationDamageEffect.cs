/*
 * Effect whose multiplier is its ValueFormula; when not configured, the color defaults to
 * HeroClass.All.
 */
using Match3.Common;

namespace Game.Settings
{
	[ClassByType("MULTIPLY_COMBINATION_DAMAGE")]
	public class MultipleCombinationDamageEffect : Effect
	{
		public HeroClass Color => color;
		public FormulaSettings Multiplier => multiplier;
		public override FormulaSettings ValueFormula => multiplier;

		private FormulaSettings multiplier;
		private HeroClass color = HeroClass.All;
	}
}
