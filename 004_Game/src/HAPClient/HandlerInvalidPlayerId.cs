/*
 * Meets an InvalidPlayerId message with a log warning only; the stored player id and the client
 * are left untouched.
 */
namespace HAPClient
{
    using Protocol;


    [Handle(typeof(InvalidPlayerId))]
    internal static class HandlerInvalidPlayerId
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message, HandleMethodAttribute.Parameter.Client)]
        private static void Handle(InvalidPlayerId message, object client)
        {
            Logger.Warning("[HandleInvalidPlayerId](Handle): invalid player id!");
        }
    }
}
