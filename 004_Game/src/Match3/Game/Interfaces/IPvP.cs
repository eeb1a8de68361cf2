using Local;
using Protocol.PvP;

namespace Match3.Game.Interfaces
{
	// Token: 0x02000371 RID: 881
	public interface IPvP : IBaseInterface
	{
		// Token: 0x060010A9 RID: 4265
		void CreateBattle(PlayerProgress enemyProgress, int fieldSeed, bool allowOnlyMatch3);

		// Token: 0x060010AA RID: 4266
		void CreateBattle(GameState gameState, TurnState turnState);

		// Token: 0x060010AB RID: 4267
		void InternalError();

		// Token: 0x060010AC RID: 4268
		void StartFight(PlayerProgress enemyProgress, long eventProgress);

		// Token: 0x060010AD RID: 4269
		void ReceivedConnectionStatus();
	}
}
