namespace Match3.Common
{
	// Token: 0x02000340 RID: 832
	public enum HeroClass
	{
		// Token: 0x04001E57 RID: 7767
		None = 0,
		// Token: 0x04001E58 RID: 7768
		Warrior = 1,
		// Token: 0x04001E59 RID: 7769
		Berserk = 2,
		// Token: 0x04001E5A RID: 7770
		Ranger = 4,
		// Token: 0x04001E5B RID: 7771
		Thief = 8,
		// Token: 0x04001E5C RID: 7772
		Wizard = 16,
		// Token: 0x04001E5D RID: 7773
		All = -1
	}
}
