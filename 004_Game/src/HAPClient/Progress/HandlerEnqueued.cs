/*
 * Turns a Duel queue notice from the server into a call on the registered ILoadingPvP; other
 * arenas and a missing interface are ignored.
 */
using Match3.Game;

using Protocol;


namespace HAPClient.Progress
{
	[Handle(typeof(Protocol.Matchmaking.EnqueuedInTheArena))]
	internal class HandlerEnqueued
	{
		[HandleMethod(HandleMethodAttribute.Parameter.Message, HandleMethodAttribute.Parameter.Client)]
		private static void Handle(Protocol.Matchmaking.EnqueuedInTheArena message, ClientProgress client)
		{
			switch (message.Arena)
			{
				case ArenaType.Duel:
					HandleDuelMessage(message);
					break;
			}
		}

		private static void HandleDuelMessage(Protocol.Matchmaking.EnqueuedInTheArena message)
		{
			Match3.Game.Interfaces.ILoadingPvP loadPvpInterface = Interface.Get<Match3.Game.Interfaces.ILoadingPvP>();
			if (loadPvpInterface == null)
				return;

			// EnterTheArena starts the search with the server's Timer value. InternalError,
			// EnemyRefused and PlayerRefused each call their matching method, and any other reason
			// does nothing.
			switch (message.Reason)
			{
				case Protocol.Matchmaking.EnqueuedInTheArena.ReasonType.EnterTheArena:
					loadPvpInterface.StartSearch(message.Timer);
					break;
				case Protocol.Matchmaking.EnqueuedInTheArena.ReasonType.InternalError:
					loadPvpInterface.InternalError();
					break;
				case Protocol.Matchmaking.EnqueuedInTheArena.ReasonType.EnemyRefused:
					loadPvpInterface.EnemyRefused();
					break;
				case Protocol.Matchmaking.EnqueuedInTheArena.ReasonType.PlayerRefused:
					loadPvpInterface.PlayerRefused();
					break;
			}
		}
	}
}
