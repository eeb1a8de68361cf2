/*
 * Parameterless message with no payload of its own.
 */
using Newtonsoft.Json;
using Protocol.Common;

namespace Protocol.Progress
{
    public sealed class PlayerProgressQuery : Message
    {
        public PlayerProgressQuery() { }
    }
}
