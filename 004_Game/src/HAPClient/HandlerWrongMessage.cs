/*
 * Reports a WrongMessage to the client; the handler takes only the client, never the message.
 */
using Protocol;



namespace HAPClient
{
    [Handle(typeof(WrongMessage))]
    internal class HandlerWrongMessage
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Client)]
        private static void Handle(ISystemMessagesReceiver client)
        {
            if (client != null)
                client.ReceivedWrongMessage();
        }
    }
}
