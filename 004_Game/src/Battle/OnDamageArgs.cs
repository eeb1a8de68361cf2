namespace Battle
{
	//информация о нанесённом уроне - сколько, кем и кому нанесено
	public class OnDamageArgs : AbilityMechanicsArgs
	{
		private int damage;
		private Hero[] aggressor;
		private Hero[] victim;
		/// <summary>
		/// Both hero arrays are kept as passed, not copied; handlers such as DealDamageEffect read
		/// Aggressor[0], so the array should not be empty.
		/// </summary>
		public OnDamageArgs(int damage, Hero[] aggressor, Hero[] victim) : base(AbilityMechanicsArgs.Type.DEAL_DAMAGE)
		{
			this.damage = damage;
			this.aggressor = aggressor;
			this.victim = victim;
		}
		
		// количество нанесённого урона за ход
		public int Damage
		{
			get { return damage; }
		}
		
		///Герои, нанесшие урон
		public Hero[] Aggressor
		{
			get { return aggressor; }
		}
		
		///Герои, которые получили урон
		public Hero[] Victim
		{
			get { return victim; }
		}
	}
}
