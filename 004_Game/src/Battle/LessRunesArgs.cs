using Match3.Mechanics.Common;

namespace Battle
{

	//Информация о недостающих руна для набора комбинации
	public class LessRunesArgs : AbilityMechanicsArgs
	{
		private HeroClass color;
		private int runeNumber;

		/// <summary>
		/// Args for NOT_ENOUGH_RUNES, giving the colour and how many runes are still short.
		/// </summary>
		public LessRunesArgs(HeroClass color, int runeNumber) : base (AbilityMechanicsArgs.Type.NOT_ENOUGH_RUNES)
		{
			this.color = color;
			this.runeNumber = runeNumber;
		}
		// цвет руны, которой не хватает до комбинации
		public HeroClass Color
		{
			get { return color; }
		}
		
		// количество не хватающих рун до комбинации
		public int RuneNumber
		{
			get { return runeNumber; }
		}
	}
}
