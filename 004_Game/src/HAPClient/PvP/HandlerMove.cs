using HAPClient.Game.Batt;

using Match3 = HAPClient.Game.Match3;

using Protocol = HAPClient.Protocol;

using UI.Map.Controllers;

using Local = HAPClient.Data.Local;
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
