namespace Protocol
{
	public enum ClientStoreType
	{
		Unknown,
		GooglePlay,
		AppleStore
	}
}
