namespace Battle
{

	//Информация о Проценте маны
	public class ManaPercentArgs : AbilityMechanicsArgs
	{

		private Hero hero;
		private int currentMana;
		private int maxMana;
		private bool canDamageCombo; 

		/// <summary>
		/// Args for MANA_PERCENTAGE; the percentage itself is left to the handler, e.g. 30 of 60 is
		/// 50%.
		/// </summary>
		public ManaPercentArgs(Hero hero, int currentMana, int maxMana, bool canDamageCombo) : base (AbilityMechanicsArgs.Type.MANA_PERCENTAGE)
		{
			this.hero = hero;
			this.currentMana = currentMana;
			this.maxMana = maxMana;
			this.canDamageCombo= canDamageCombo;
		}
		//герой, котороый получил манну
		public Hero Hero
		{
			get { return hero; }
		}
		
		//Кол-во манны
		public int CurrentMana
		{
			get { return currentMana; }
		}
		
		//Кол-во максимальной манны
		public int MaxMana
		{
			get { return maxMana; }
		}

		//Можно ли атаковать комбой после достижения 100% маны
		public bool CanDamageCombo
		{
			get { return canDamageCombo; }
		}
	}
}
