namespace Protocol
{
	// Token: 0x0200087E RID: 2174
	public enum DuelReadyStatus
	{
		// Token: 0x04003D00 RID: 15616
		Ready,
		// Token: 0x04003D01 RID: 15617
		SkipEnemy,
		// Token: 0x04003D02 RID: 15618
		ExitFromArena
	}
}
