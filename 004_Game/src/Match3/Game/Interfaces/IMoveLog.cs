namespace Match3.Game.Interfaces
{
	public interface IMoveLog : IBaseInterface
	{
		void Add(string move);

		string Get();

		void Clear();
	}
}
