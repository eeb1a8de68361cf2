
/*
 * Applies the server's turn state (whose turn it is, the timer, and whether a move was made) to
 * the online game. With no fail action, a failure only disconnects and logs.
 */
using Match3.Game;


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
