/*
 * Builds the outgoing request for currency pack information. The packet carries no data apart from
 * its placeholder flag, and the message type tells the other side what is being asked for.
 */
#pragma warning disable 1591
namespace Net.Envelopes.Server
{
    using Base;
    using Elsarex.Net.Protocol;

    public class SGetCurrencyInfoEnvelope : ServerEnvelope
    {
        public SGetCurrencyInfoEnvelope()
        {
            // The flag is the packet's only field, so it is set just to give the message a body.
            this.Packet = new SGetCurrencyInfo
            {
                nothing = true
            };
        }

        public override ServerMessageType PacketType
        {
            get
            {
                return ServerMessageType.GetCurrencyInfo;
            }
        }
    }
}
#pragma warning restore 1591
