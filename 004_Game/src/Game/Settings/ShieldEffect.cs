/*
 * Effect whose durability formula is its ValueFormula; unless configured it targets My_Squad,
 * IsNegative is false and IsPercent is false.
 */
namespace Game.Settings
{
	[ClassByType("SHIELD")]
	public class ShieldEffect : Effect
	{
		public FormulaSettings Durability => durability;
		public bool IsNegative => isNegative;
		public EffectTarget Target => target;
		public override FormulaSettings ValueFormula => durability;
		public bool IsPercent => isPercent;

		private FormulaSettings durability;
		private bool isNegative;
		private bool isPercent = false;
		private EffectTarget target = EffectTarget.My_Squad;
	}
}
