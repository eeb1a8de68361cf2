/*
 * Immutable args for the CHARGE_ON_RUNE_DESTRUCTION trigger, pairing a rune color given as a
 * HeroClass with an integer charge amount.
 */
using Match3.Mechanics.Common;
namespace Battle
{
	public class ChargeOnRuneDestructionArgs : AbilityMechanicsArgs
	{

		private HeroClass color;
		private int charge;
		
		public ChargeOnRuneDestructionArgs(HeroClass color, int charge) : base(AbilityMechanicsArgs.Type.CHARGE_ON_RUNE_DESTRUCTION)
		{
			this.color = color;
			this.charge = charge;
		}
		
		public HeroClass Color
		{
			get { return color; }
		}
		
		public int Charge
		{
			get { return charge; }
		}
	}
}
