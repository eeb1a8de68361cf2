namespace UI.Portal
{
	// Token: 0x02000D25 RID: 3365
	public enum PortalState
	{
		// Token: 0x04004CDB RID: 19675
		Switching,
		// Token: 0x04004CDC RID: 19676
		Static,
		// Token: 0x04004CDD RID: 19677
		HeroReceiving,
		// Token: 0x04004CDE RID: 19678
		ItemReceiving,
		SoulReceiving
	}
}
