namespace Battle
{

	//Информация о Добавлении маны
	public class ManaAddedArgs : AbilityMechanicsArgs
	{

		private Hero hero;
		private int addedMana;

		/// <summary>
		/// Args for MANA_ADDED: the hero and the amount of mana just added.
		/// </summary>
		public ManaAddedArgs(Hero hero, int addedMana) : base (AbilityMechanicsArgs.Type.MANA_ADDED)
		{
			this.hero = hero;
			this.addedMana = addedMana;
		}
		//герой, котороый получил манну
		public Hero Hero
		{
			get { return hero; }
		}
		
		//Кол-во манны
		public int AddedMana
		{
			get { return addedMana; }
		}
	}
}
