/*
 * Logs the error text of a server InternalError as a warning; a null Error is ignored without a
 * log line.
 */
using Protocol;



namespace HAPClient
{
    [Handle(typeof(InternalError))]
    internal class HandlerInternalError
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message)]
        private static void Handle(InternalError message)
        {
            if (message.Error != null)
                Logger.Warning("[HandlerInternalError](Handle): {0}", message.Error);
        }
    }
}
