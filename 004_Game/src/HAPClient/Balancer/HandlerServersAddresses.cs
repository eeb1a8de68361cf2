/*
 * Processes a server-address message entry by entry, reading each entry's status as bit flags. A
 * new-version flag with a non-empty version hands that version to the new-version handler, clears
 * every retry count and stops the loop. Otherwise an entry goes on only with a receiver in hand.
 * An available entry with a host and a positive port resets its retry count and is passed to the
 * receiver. An unavailable entry flagged NewConfigs triggers a config resync, and its failure
 * report may be deferred through the static per-server-type retry table.
 */
using System.Collections.Generic;

namespace HAPClient.Balancer
{
    [Handle(typeof(Protocol.ServerAddress))]
    internal static class HandlerServersAddresses
    {
        /// <summary>
        /// With a count of 4, a server type that is flagged NewConfigs but not available is spared
        /// failure five times (its count is set to 0, then raised to 1 through 4). On the sixth
        /// time it is reported failed and its entry is removed.
        /// </summary>
        public const int PREFFER_SERVER_REQUESTS_TRIES_COUNT = 4;
        public const float PREFFER_SERVER_REQUESTS_TRIES_DELAY = 3f;

        [HandleMethod(HandleMethodAttribute.Parameter.Message)]
        internal static void Handle(Protocol.ServerAddress message)
        {
            foreach (var a in message.Servers)
            {
                IServerAddressReceiver r = null;

                if (IsContainsValue(a.Status, Protocol.ServerAddress.Address.StatusType.NewVersion) && !string.IsNullOrEmpty(a.Version))
                {
                    HandlerNewVersionAvailable.ReceivedNewVersion(a.Version);
                    reconnectTriesCount.Clear();
                    break;
                }

                if (r == null)
                    continue;

                if (IsContainsValue(a.Status, Protocol.ServerAddress.Address.StatusType.Available) && !string.IsNullOrEmpty(a.Host) && a.Port > 0)
                {
                    // A success clears the type's retry history, so a later outage starts counting
                    // from scratch.
                    if(reconnectTriesCount.ContainsKey(a.ServerType))
                        reconnectTriesCount.Remove(a.ServerType);

                    r.ReceiveServerInfo(a);
                    if (a.ServerType == Protocol.ServerType.Progress && IsContainsValue(a.Status, Protocol.ServerAddress.Address.StatusType.NewConfigs))
                        ClientBase<HAPClient.Progress.ClientProgress>.Instance.SyncConfigs();
                }
                else
                {
                    bool needToFail = true;
                    if (a.ServerType != Protocol.ServerType.Progress && IsContainsValue(a.Status, Protocol.ServerAddress.Address.StatusType.NewConfigs))
                    {
                        ClientBase<HAPClient.Progress.ClientProgress>.Instance.SyncConfigs();
                        
                        if (!reconnectTriesCount.ContainsKey(a.ServerType))
                        {
                            needToFail = false;
                            reconnectTriesCount[a.ServerType] = 0;
                        }
                        else if (reconnectTriesCount[a.ServerType] < PREFFER_SERVER_REQUESTS_TRIES_COUNT)
                        {
                            reconnectTriesCount[a.ServerType]++;
                            needToFail = false;
                        }
                        else
                        {
                            reconnectTriesCount.Remove(a.ServerType);
                            needToFail = true;
                        }
                    }

                    if (needToFail)
                        r.FailedServerInfo(a.ServerType);
                }
            }
        }

        internal static void OnDeliveryConfirm(Protocol.Message message, Protocol.Message[] response)
        {
        }

        /// <summary>
        /// True only when every bit of value is set in status, so a combined value needs all of its
        /// flags.
        /// </summary>
        private static bool IsContainsValue(Protocol.ServerAddress.Address.StatusType status, Protocol.ServerAddress.Address.StatusType value)
        {
            return (status & value) == value;
        }

        private static Dictionary<Protocol.ServerType, int> reconnectTriesCount = new Dictionary<Protocol.ServerType, int>();
    }
}
