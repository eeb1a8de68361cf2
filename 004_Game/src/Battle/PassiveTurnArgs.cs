namespace Battle
{
	// используетсяс механизмом срабатывания PASSIVE_TURN, сообщает момент начала пассивного хода
	public class PassiveTurnArgs : AbilityMechanicsArgs
	{
		/// <summary>
		/// Carries no data; it marks the start of a passive turn.
		/// </summary>
		public PassiveTurnArgs() : base(AbilityMechanicsArgs.Type.PASSIVE_TURN)
		{
		}
	}
}
