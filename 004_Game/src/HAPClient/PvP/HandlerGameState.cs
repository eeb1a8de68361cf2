

/*
 * Applies a full game state from the server to the online game, waiting for it if needed, and asks
 * to disconnect on failure.
 */
using Game.Battle;

namespace HAPClient.PvP
{
    [Handle(typeof(Protocol.PvP.GameState))]
    class HandlerGameState
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message)]
        private static void Handle(Protocol.PvP.GameState gameState)
        {

            ClientPvP.Instance.InvokeForGameOnline(game => { game.Synchronize(gameState); }, "HandlerGameState", () => ClientPvP.Instance.RequestDisconnect());
        }
    }
}
