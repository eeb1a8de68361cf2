namespace Battle
{
	// используется с механизмом срабатывания BATTLE_START, сообщает о старте сражения
	public class BattleStartArgs : AbilityMechanicsArgs
	{
		/// <summary>
		/// Carries no data; the type alone marks the start of the battle.
		/// </summary>
		public BattleStartArgs() : base(AbilityMechanicsArgs.Type.BATTLE_START)
		{
		}
	}
}
