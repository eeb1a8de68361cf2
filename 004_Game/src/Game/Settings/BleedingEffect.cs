/*
 * Effect bound to BLEEDING whose damage formula also serves as its ValueFormula.
 */
using System.Collections.Generic;

namespace Game.Settings
{
	[ClassByType("BLEEDING")]
	public class BleedingEffect : Effect
	{
		public FormulaSettings Damage => damage;
		public override FormulaSettings ValueFormula => damage;

		private FormulaSettings damage;
		private List<int> bloodBleedingIDs = new List<int> { 22100301, 3100101 };
	}
}
