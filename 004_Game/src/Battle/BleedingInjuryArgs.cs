/*
 * Args for the BLEEDING trigger. The parameterless form (true, 0) asks BleedingEffect for formula
 * damage, while false plus a previous damage asks it to repeat that amount.
 */
namespace Battle
{
	public class BleedingInjuryArgs : AbilityMechanicsArgs 
	{
		private bool useDefaultDamage;
		private int previousDamage;
		public BleedingInjuryArgs(bool useDefaultDamage, int previousDamage) : base(AbilityMechanicsArgs.Type.BLEEDING)
		{
			this.useDefaultDamage = useDefaultDamage;
			this.previousDamage = previousDamage;
		}
		
		public BleedingInjuryArgs() : this(true, 0)
		{

		}
		
		public bool UseDefaultDamage
		{
			get { return useDefaultDamage; }
		}
		public int PreviousDamage
		{
			get { return previousDamage; }
		}
	}
}
