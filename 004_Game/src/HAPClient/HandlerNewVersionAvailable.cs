/*
 * Logs the version from a NewVersionAvailable message and stores it in
 * OldClientBlocker.ServerVersion. ReceivedNewVersion is internal, so other client code can feed a
 * version the same way.
 */
namespace HAPClient
{
    using Protocol;




    [Handle(typeof(NewVersionAvailable))]
    internal static class HandlerNewVersionAvailable
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message)]
        private static void Handle(NewVersionAvailable message)
        {
            ReceivedNewVersion(message.Version);
        }

        internal static void ReceivedNewVersion(string serverNewVersion)
        {
            Logger.Warning($"Received new server version = {serverNewVersion}");

            // Null or empty versions are logged but never stored.
            if (!string.IsNullOrEmpty(serverNewVersion))
            {
                OldClientBlocker.ServerVersion = serverNewVersion;
            }
        }
    }
}
