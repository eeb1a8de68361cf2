namespace Match3.Game.Interfaces
{
	public interface IStateManager : IBaseInterface
	{
		void GoToMainMenu();

		void GoToBattle();
	}
}
