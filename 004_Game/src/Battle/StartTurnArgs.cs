namespace Battle
{
	// используетсяс механизмом срабатывания START_TURN, сообщает начало хода игрока
	public class StartTurnArgs : AbilityMechanicsArgs
	{
		private Player player;
		/// <summary>
		/// Args for START_TURN, holding the player whose turn begins.
		/// </summary>
		public StartTurnArgs(Player player) : base(AbilityMechanicsArgs.Type.START_TURN)
		{
			this.player = player;
		}
		
		//игрок за которого происходит ход
		public Player Player
		{
			get { return player; }
		}
	}
}
