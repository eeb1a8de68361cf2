namespace Match3.Mechanics
{
	// Token: 0x020003E0 RID: 992
	public enum CombinationType
	{
		// Token: 0x04001FF0 RID: 8176
		Invalid,
		// Token: 0x04001FF1 RID: 8177
		Line3 = 3,
		// Token: 0x04001FF2 RID: 8178
		BonusLine,
		// Token: 0x04001FF3 RID: 8179
		BonusBomb,
		// Token: 0x04001FF4 RID: 8180
		Super = 10
	}
}
