namespace Match3.Game.Interfaces
{
	public interface IWWW : IBaseInterface
	{
		IHttpRequest Send(string url, byte[] data);

		IHttpRequest SendFast(string url, byte[] data);
	}
}
