namespace Protocol
{
	public enum ArenaType
	{
		Duel,
		BigBoss,
		Invasion,
		// Read by GameEvent.EventInfo.OnKickedFromArena, which leaves the event screen open for it.
		ModeControlled
	}
}
