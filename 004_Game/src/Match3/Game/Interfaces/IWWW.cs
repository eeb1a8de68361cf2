namespace Match3.Game.Interfaces
{
	// Token: 0x0200037A RID: 890
	public interface IWWW : IBaseInterface
	{
		// Token: 0x060010CA RID: 4298
		IHttpRequest Send(string url, byte[] data);

		// Token: 0x060010CB RID: 4299
		IHttpRequest SendFast(string url, byte[] data);
	}
}
