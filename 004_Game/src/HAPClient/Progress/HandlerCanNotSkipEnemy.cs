/*
 * For the Duel arena, tells the registered ILoadingPvP that skipping the enemy was refused,
 * passing a flag set from the refusal reason; other arenas are ignored.
 */
using Match3.Game;

using Protocol;

namespace HAPClient.Progress
{
	[Handle(typeof(Protocol.Matchmaking.CanNotSkipEnemy))]
	internal class HandlerCanNotSkipEnemy
	{
		[HandleMethod(HandleMethodAttribute.Parameter.Message, HandleMethodAttribute.Parameter.Client)]
		private static void Handle(Protocol.Matchmaking.CanNotSkipEnemy message, ClientProgress client)
		{
			switch (message.Arena)
			{
				case ArenaType.Duel:
					HandleDuelMessage(message);
					break;
			}
		}

		private static void HandleDuelMessage(Protocol.Matchmaking.CanNotSkipEnemy message)
        {
            var loadPvpInterface = Interface.Get<Match3.Game.Interfaces.ILoadingPvP>();
            // The flag passed as enoughGold is true only for the NotEnoughGold reason; TimeIsOut,
            // InternalError and any other reason leave it false. Example: NotEnoughGold leads to
            // CanNotSkipEnemy(true).
            var enoughGold = false;

            switch (message.Reason)
            {
                case Protocol.Matchmaking.CanNotSkipEnemy.ReasonType.NotEnoughGold:
                	enoughGold = true;
                    break;

                case Protocol.Matchmaking.CanNotSkipEnemy.ReasonType.TimeIsOut:
                	break;

                case Protocol.Matchmaking.CanNotSkipEnemy.ReasonType.InternalError:
                	break;
            }

            if (loadPvpInterface != null)
                loadPvpInterface.CanNotSkipEnemy(enoughGold);
        }
	}
}
