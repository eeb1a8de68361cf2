



/*
 * Passes the enemy's move, as from and to cells, to the online game. If no game appears, a
 * disconnect is requested.
 */
using Game.Battle;

namespace HAPClient.PvP
{
    [Handle(typeof(Protocol.PvP.Move))]
    class HandlerMove
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message)]
        private static void Handle(Protocol.PvP.Move message)
        {

            ClientPvP.Instance.InvokeForGameOnline(game => game.EnemyMoveReceived(message.From.X, message.From.Y, message.To.X, message.To.Y),
                "HandlerTurnState", () => ClientPvP.Instance.RequestDisconnect());
        }
    }
}
