/*
 * Builds the outgoing session-key message: a packet whose only field is a flag, tagged with the
 * SessionKey message type.
 */
using Elsarex.Net.Protocol;

public class SSessionKeyEnvelope : ServerEnvelope
{
    public SSessionKeyEnvelope()
    {
        this.Packet = new SSessionKey
            {
                hello = true,
            };
    }
    
    public override ServerMessageType PacketType
    {
        get { return ServerMessageType.SessionKey; }
    }
}
