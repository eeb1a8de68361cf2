namespace UI.DailyBonus
{
	// Token: 0x02000D61 RID: 3425
	public enum DailyBonusObjectType
	{
		// Token: 0x04004DB3 RID: 19891
		Item,
		// Token: 0x04004DB4 RID: 19892
		Hero,
		// Token: 0x04004DB5 RID: 19893
		TreasureChest,
		// Token: 0x04004DB6 RID: 19894
		Gold,
		// Token: 0x04004DB7 RID: 19895
		Diamond,
		// Token: 0x04004DB8 RID: 19896
		Glory
	}
}
