/*
 * Answers a Ping with a Ping carrying the client version, only when the server asks for a
 * response.
 */
using Protocol;



namespace HAPClient
{
    [Handle(typeof(Ping))]
    internal static class HandlerPing
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message)]
        private static Ping Handle(Ping message)
        {
            return !message.NeedResponse ? null : new Ping(HAPConfig.ClientVersion);
        }
    }
}
