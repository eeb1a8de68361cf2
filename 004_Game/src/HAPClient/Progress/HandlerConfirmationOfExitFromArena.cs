/*
 * Passes the server's answer to an exit-from-arena request, as its Confirmed flag, to the
 * registered ILoadingPvP. Only the Duel arena is handled, and a missing interface means nothing is
 * called.
 */
using Match3.Game;

using Protocol;


namespace HAPClient.Progress
{
	[Handle(typeof(Protocol.Matchmaking.ConfirmationOfExitFromArena))]
	internal class HandlerConfirmationOfExitFromArena
	{
		[HandleMethod(HandleMethodAttribute.Parameter.Message, HandleMethodAttribute.Parameter.Client)]
		private static void Handle(Protocol.Matchmaking.ConfirmationOfExitFromArena message, ClientProgress client)
		{
			// Any arena value other than Duel falls through the switch without a call.
			switch (message.Arena)
			{
				case ArenaType.Duel:
					HandleDuelMessage(message, client);
					break;
			}
		}

		private static void HandleDuelMessage(Protocol.Matchmaking.ConfirmationOfExitFromArena message, ClientProgress client)
		{
            Match3.Game.Interfaces.ILoadingPvP loadPvpInterface = Interface.Get<Match3.Game.Interfaces.ILoadingPvP>();
            if (loadPvpInterface != null)
                loadPvpInterface.ExitConfirmation(message.Confirmed);
		}
    }
}
