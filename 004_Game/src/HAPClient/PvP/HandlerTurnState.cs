using HAPClient.Protocol;
using Protocol = HAPClient.Protocol;
using Debug = Zlib.Debug;

using OpenMessage = HAPClient.Protocol.PvP.OpenMessage;
using Game.Batt;
using Match3.Game;

using Match3 = HAPClient.Game.Match3;

using Local = HAPClient.Data.Local;
using Game.Battle;

namespace HAPClient.PvP
{
	[Handle(typeof(Protocol.PvP.TurnState))]
	class HandlerTurnState
	{
		[HandleMethod(HandleMethodAttribute.Parameter.Message)]
        static void Handle(Protocol.PvP.TurnState turnState)
        {
            ClientPvP.Instance.InvokeForGameOnline(game => game.SynchronizeTurnState(turnState.YouTurn, turnState.Timer, turnState.AlreadyMoved), "HandlerTurnState", null);
        }
	}
}
