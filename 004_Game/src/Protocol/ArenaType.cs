namespace Protocol
{
	// Token: 0x02000823 RID: 2083
	public enum ArenaType
	{
		// Token: 0x04003AEC RID: 15084
		Duel,
		// Token: 0x04003AED RID: 15085
		BigBoss,
		// Token: 0x04003AEE RID: 15086
		Invasion,
		// Read by GameEvent.EventInfo.OnKickedFromArena, which leaves the event screen open for it.
		ModeControlled
	}
}
