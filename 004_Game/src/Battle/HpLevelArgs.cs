namespace Battle
{

	//Информация о Уровне хар-ки комнады
	public class HpLevelArgs : AbilityMechanicsArgs
	{
		private Player player;
		private double currentHpLevel;

		/// <summary>
		/// Args for HP_LEVEL; the level is a double, so it may be a fraction rather than absolute
		/// HP.
		/// </summary>
		public HpLevelArgs(Player player, double currentHpLevel) : base (AbilityMechanicsArgs.Type.HP_LEVEL)
		{
			this.player = player;
			this.currentHpLevel = currentHpLevel;
		}
		//Атакованный игрок
		public Player Player
		{
			get { return player; }
		}
		
		//Текущий хар-ка комнады
		public double CurrentHpLevel
		{
			get { return currentHpLevel; }
		}
	}
}
