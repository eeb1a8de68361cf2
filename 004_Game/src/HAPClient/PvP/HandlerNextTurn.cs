using HAPClient.Game.Batt;

using Match3 = HAPClient.Game.Match3;

using Protocol = HAPClient.Protocol;

using UI.Map.Controllers;

using Local = HAPClient.Data.Local;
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
