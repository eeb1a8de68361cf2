namespace UI.DailyBonus
{
	// Token: 0x02000D5F RID: 3423
	public enum DailyBonusState
	{
		// Token: 0x04004D9E RID: 19870
		Switching,
		// Token: 0x04004D9F RID: 19871
		Static,
		// Token: 0x04004DA0 RID: 19872
		HeroReceiving,
		// Token: 0x04004DA1 RID: 19873
		ItemReceiving,
		// Token: 0x04004DA2 RID: 19874
		CurrencyReceiving,
		// Token: 0x04004DA3 RID: 19875
		TreasureReceiving
	}
}
