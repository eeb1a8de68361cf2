/*
 * Tells the client, taken as ISystemMessagesReceiver, that engineering works were announced; the
 * message body is not read.
 */
using Protocol;



namespace HAPClient
{
    [Handle(typeof(EngineeringWorks))]
    internal static class HandlerEngineeringWorks
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message, HandleMethodAttribute.Parameter.Client)]
        private static void Handle(EngineeringWorks message, ISystemMessagesReceiver client)
        {
            client.ReceivedEngineeringWorks();
        }
    }
}
