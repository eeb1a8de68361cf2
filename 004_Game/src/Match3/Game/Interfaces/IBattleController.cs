namespace Match3.Game.Interfaces
{
	// Token: 0x02000353 RID: 851
	public interface IBattleController : IBaseInterface
	{
		// Token: 0x06001037 RID: 4151
		void ApproveOnlineBattleStartRequest();

		// Token: 0x06001038 RID: 4152
		void DenyOnlineBattleStartRequest();

		// Token: 0x06001039 RID: 4153
		void BattleEnd();
	}
}
