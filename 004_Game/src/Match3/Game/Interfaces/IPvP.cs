using Local;
using Protocol.PvP;

namespace Match3.Game.Interfaces
{
	public interface IPvP : IBaseInterface
	{
		void CreateBattle(PlayerProgress enemyProgress, int fieldSeed, bool allowOnlyMatch3);

		void CreateBattle(GameState gameState, TurnState turnState);

		void InternalError();

		void StartFight(PlayerProgress enemyProgress, long eventProgress);

		void ReceivedConnectionStatus();
	}
}
