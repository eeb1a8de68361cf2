namespace Match3.Game.Interfaces
{
	/// <summary>
	/// Marker of the services that Match3.Game.Interface registers and hands out by type.
	/// </summary>
	public interface IBaseInterface
	{
	}
}
