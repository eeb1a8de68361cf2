namespace Protocol
{
	// Token: 0x0200087C RID: 2172
	public enum ClientStoreType
	{
		// Token: 0x04003CF5 RID: 15605
		Unknown,
		// Token: 0x04003CF6 RID: 15606
		GooglePlay,
		// Token: 0x04003CF7 RID: 15607
		AppleStore
	}
}
