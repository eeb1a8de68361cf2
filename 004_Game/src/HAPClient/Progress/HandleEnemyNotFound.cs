/*
 * Passes a matchmaking EnemyNotFound to the registered ILoadingPvP, but only for the Duel arena.
 * Other arenas are ignored, and nothing happens when no ILoadingPvP is registered.
 */
namespace HAPClient.Progress
{
    using Match3.Game;
    using Protocol;

    [Handle(typeof(Protocol.Matchmaking.EnemyNotFound))]
    internal class HandleEnemyNotFound
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message, HandleMethodAttribute.Parameter.Client)]
        private static void Handle(Protocol.Matchmaking.EnemyNotFound message, ClientProgress client)
        {
            switch (message.Arena)
            {
                case ArenaType.Duel:
                    HandleDuelMessage(message);
                    break;
            }
        }

        private static void HandleDuelMessage(Protocol.Matchmaking.EnemyNotFound message)
        {
            // The interface is looked up on each message, so one registered after startup is still
            // found.
            Match3.Game.Interfaces.ILoadingPvP loadPvpInterface = Interface.Get<Match3.Game.Interfaces.ILoadingPvP>();
            if (loadPvpInterface != null)
                loadPvpInterface.EnemyNotFound();
        }
    }
}
