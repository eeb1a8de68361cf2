/*
 * Reports a WrongPacket to the client when one is given; the message is unused.
 */
using Protocol;



namespace HAPClient
{
	[Handle(typeof(WrongPacket))]
	internal class HandlerWrongPacket
	{
		[HandleMethod(HandleMethodAttribute.Parameter.Client)]
		private static void Handle(ISystemMessagesReceiver client)
		{
			if (client != null)
				client.ReceivedWrongPacket();
		}
	}
}
