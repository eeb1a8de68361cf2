/*
 * Server message saying the client must authenticate again, with a reason that is either a general
 * error or an invalid token.
 */
using Newtonsoft.Json;

namespace Protocol
{
    public sealed class AuthorizationRequired : Message
    {
        public enum ReasonType { GeneralError, InvalidToken  };



        [JsonConstructor]
        public AuthorizationRequired(ReasonType reason)
        {
            Reason = reason;
        }



        [JsonProperty]
        public ReasonType Reason
        {
            get; private set;
        }
    }
}
