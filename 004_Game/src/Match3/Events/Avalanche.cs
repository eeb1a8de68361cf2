namespace Match3.Events
{
	// Token: 0x02000348 RID: 840
	public enum Avalanche
	{
		// Token: 0x04001E91 RID: 7825
		AvalancheStart,
		// Token: 0x04001E92 RID: 7826
		AvalancheEnd
	}
}
