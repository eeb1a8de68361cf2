/*
 * Tells the client a SayGoodbye arrived; the message isn't read, and a null client is skipped.
 */
using Protocol;

namespace HAPClient
{
	[Handle(typeof(SayGoodbye))]
	internal class HandlerSayGoodBye
	{
		[HandleMethod(HandleMethodAttribute.Parameter.Message, HandleMethodAttribute.Parameter.Client)]
		private static void Handle(SayGoodbye message, ISystemMessagesReceiver client)
		{
			if (client != null)
				client.ReceivedSayGoodbyeMessage();
		}
	}
}
