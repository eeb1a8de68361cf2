/*
 * Meets an AlreadyInArena message with a log warning only; no field of the message, arena
 * included, is read.
 */
using Protocol;



namespace HAPClient.Progress
{
	[Handle(typeof(Protocol.Matchmaking.AlreadyInArena))]
	internal class HandlerAlreadyInArena
	{
		[HandleMethod(HandleMethodAttribute.Parameter.Message)]
		private static void Handle(Protocol.Matchmaking.AlreadyInArena message)
		{
            Logger.Warning("[HandlerAlreadyInArena](Handle): Player already in Arena!");
		}
	}
}
