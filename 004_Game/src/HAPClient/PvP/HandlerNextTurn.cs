



/*
 * Tells the online game whose turn comes next and whether the timer ran out, deferring until the
 * battle exists. A failure requests a disconnect.
 */
using Game.Battle;

namespace HAPClient.PvP
{
    [Handle(typeof(Protocol.PvP.NextTurn))]
    class HandlerNextTurn
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message)]
        private static void Handle(Protocol.PvP.NextTurn message)
        {

            ClientPvP.Instance.InvokeForGameOnline(game => game.NextTurnReceived(message.YouTurn, message.TimeIsOut), "HandlerNextTurn", () => ClientPvP.Instance.RequestDisconnect());
        }
    }
}
