namespace Match3.Game.Interfaces
{
	public interface IControls : IBaseInterface
	{
		bool Enabled { get; set; }
	}
}
