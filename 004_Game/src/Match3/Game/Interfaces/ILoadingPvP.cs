namespace Match3.Game.Interfaces
{
	// Token: 0x0200036D RID: 877
	public interface ILoadingPvP : IPvP, IBaseInterface
	{
		// Token: 0x06001099 RID: 4249
		void StartSearch(int enemyTimeout);

		// Token: 0x0600109A RID: 4250
		void EnemyFound(PvPEnemyInfoWrapper enemyInfo);

		// Token: 0x0600109B RID: 4251
		void EnemyNotFound();

		// Token: 0x0600109C RID: 4252
		void EnemyRefused();

		// Token: 0x0600109D RID: 4253
		void PlayerRefused();

		// Token: 0x0600109E RID: 4254
		void NotEnoughLifes();

		// Token: 0x0600109F RID: 4255
		void ExitConfirmation(bool isConfirmed);

		// Token: 0x060010A0 RID: 4256
		void CanNotSkipEnemy(bool isNoEnoughGold);
	}
}
