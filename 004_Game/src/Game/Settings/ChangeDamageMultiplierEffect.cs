/*
 * Effect whose multiplier formula doubles as its ValueFormula; by default it modifies ability
 * damage but not hero damage, and IsPercent is true.
 */
namespace Game.Settings
{
	[ClassByType("CHANGE_DAMAGE_MULTIPLIER")]
	public class ChangeDamageMultiplierEffect : Effect
	{
		public FormulaSettings Multiplier => multiplier;
		public EffectTarget Target => target;
		public bool ModifyAbilityDamage => modifyAbilityDamage;
		public bool ModifyHeroDamage => modifyHeroDamage;
		public bool IsPercent => isPercent;
		public override FormulaSettings ValueFormula => multiplier;

		private FormulaSettings multiplier;
		private EffectTarget target;
		private bool modifyHeroDamage;
		private bool modifyAbilityDamage = true;
		private bool isPercent = true;
	}
}
