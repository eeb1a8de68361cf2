namespace Local
{
	// Token: 0x0200004A RID: 74
	public interface IBaseOwner
	{
		// Token: 0x17000092 RID: 146
		// (get) Token: 0x06000201 RID: 513
		object BaseObject { get; }
	}
}
