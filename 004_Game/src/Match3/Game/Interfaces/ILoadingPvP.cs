namespace Match3.Game.Interfaces
{
	public interface ILoadingPvP : IPvP, IBaseInterface
	{
		void StartSearch(int enemyTimeout);

		void EnemyFound(PvPEnemyInfoWrapper enemyInfo);

		void EnemyNotFound();

		void EnemyRefused();

		void PlayerRefused();

		void NotEnoughLifes();

		void ExitConfirmation(bool isConfirmed);

		void CanNotSkipEnemy(bool isNoEnoughGold);
	}
}
