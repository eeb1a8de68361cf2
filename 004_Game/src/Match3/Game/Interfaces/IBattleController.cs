namespace Match3.Game.Interfaces
{
	public interface IBattleController : IBaseInterface
	{
		void ApproveOnlineBattleStartRequest();

		void DenyOnlineBattleStartRequest();

		void BattleEnd();
	}
}
