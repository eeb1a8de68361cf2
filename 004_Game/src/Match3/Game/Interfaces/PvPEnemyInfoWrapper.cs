/*
 * Read-only pairing of an enemy's progress with whether that enemy is a bot.
 */
namespace Match3.Game.Interfaces
{
	public class PvPEnemyInfoWrapper
	{
		public PvPEnemyInfoWrapper(Local.PlayerProgress progress, bool isBot)
		{
			EnemyProgress = progress;
			IsBot = isBot;
		}
		public Local.PlayerProgress EnemyProgress { get; private set; }
		public bool IsBot { get; private set; }
	}
}
