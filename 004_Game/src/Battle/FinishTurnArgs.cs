namespace Battle
{
	// используетсяс механизмом срабатывания FINISH_TURN, сообщает момент завершения пассивного хода
	public class FinishTurnArgs : AbilityMechanicsArgs
	{
		/// <summary>
		/// Carries no data; it marks the end of a passive turn.
		/// </summary>
		public FinishTurnArgs() : base(AbilityMechanicsArgs.Type.FINISH_TURN)
		{
		}
	}
}
