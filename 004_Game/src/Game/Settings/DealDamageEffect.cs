/*
 * Effect bound to DEAL_DAMAGE whose damage formula is its ValueFormula; reverse attack is off by
 * default.
 */
namespace Game.Settings
{
	[ClassByType("DEAL_DAMAGE")]
	public class DealDamageEffect : Effect
	{
		public bool EnableReverseAttack => enableReverseAttack;
		public FormulaSettings Damage => damage;
		public override FormulaSettings ValueFormula => damage;

		private bool enableReverseAttack;
		private FormulaSettings damage;
	}
}
