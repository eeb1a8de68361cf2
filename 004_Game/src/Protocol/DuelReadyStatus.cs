namespace Protocol
{
	public enum DuelReadyStatus
	{
		Ready,
		SkipEnemy,
		ExitFromArena
	}
}
