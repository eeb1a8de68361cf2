/*
 * Immutable args for the RUNES_DESTROYED trigger, carrying the color of the destroyed runes as a
 * HeroClass and how many were destroyed.
 */
using Match3.Mechanics.Common;

namespace Battle
{

	//Уничтоженные руны
	public class RunesDestroyedArgs : AbilityMechanicsArgs
	{
		private HeroClass color;
		private int amount;

		public RunesDestroyedArgs(HeroClass color, int amount) : base (AbilityMechanicsArgs.Type.RUNES_DESTROYED)
		{
			this.color = color;
			this.amount = amount;
		}
		// цвет уничтоженных рун
		public HeroClass Color
		{
			get { return color; }
		}
		
		//количество уничтоженных рун
		public int Amount
		{
			get { return amount; }
		}
	}
}
