/*
 * When a Duel opponent is found, builds the enemy's PlayerProgress from the JSON in the message
 * and hands it, with the bot flag, to the registered ILoadingPvP.
 */
using System;

using Match3.Game;

using Protocol;


namespace HAPClient.Progress
{
	[Handle(typeof(Protocol.Matchmaking.FoundTheEnemy))]
	internal class HandlerFoundTheEnemy
	{
		[HandleMethod(HandleMethodAttribute.Parameter.Message, HandleMethodAttribute.Parameter.Client)]
		private static void Handle(Protocol.Matchmaking.FoundTheEnemy message, ClientProgress client)
		{
			switch (message.Arena)
			{
				case ArenaType.Duel:
					HandleDuelMessage(message);
					break;
			}
		}

		private static void HandleDuelMessage(Protocol.Matchmaking.FoundTheEnemy message)
		{
			Match3.Game.Interfaces.ILoadingPvP loadPvpInterface = Interface.Get<Match3.Game.Interfaces.ILoadingPvP>();
			if (loadPvpInterface != null)
            {
                // The enemy JSON is parsed only when an ILoadingPvP is registered; otherwise the
                // message is dropped unread.
                Local.PlayerProgress enemy = Local.Manager.Deserialize<Local.PlayerProgress>(message.EnemyJson, null);
                // Sets the enemy's streak to the step from the message, with an end date one year
                // after the current UTC time, converted to server time.
                enemy.ActualizeWinstreak(GameCore.ConvertDateTimeToServerTime(GameCore.CurrentTimeUtc.AddYears(1)), message.WinstreakStep);

                Logger.Warning("[HandlerFoundTheEnemy](HandleDuelMessage): Enemy name: {0} isBot: {1}", enemy.Name, message.IsBot);
                // The wrapper carries the IsBot flag alongside the parsed enemy, so the loading
                // screen receives both together.
                loadPvpInterface.EnemyFound(new Match3.Game.Interfaces.PvPEnemyInfoWrapper(enemy, message.IsBot));
            }
		}
	}
}
