/*
 * Copies the server's current time, in milliseconds since 1970, into
 * GameCore.ServerTimeMillisFrom1970 on each ServerDateTime message.
 */
namespace HAPClient
{
    using Protocol;



    [Handle(typeof(ServerDateTime))]
    internal static class HandlerServerDateTime
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message)]
        private static void Handle(ServerDateTime message)
        {
            GameCore.ServerTimeMillisFrom1970 = message.CurrentTimeMillis;
        }
    }
}
