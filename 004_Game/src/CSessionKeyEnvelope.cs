/*
 * Handles the client's session-key message: it takes the key carried by the packet, reverses its
 * byte order, and passes the result to Network.ReceivedSessionKey. Create builds a new envelope
 * around a decoded packet so that each received message gets its own instance.
 */
using Elsarex.Net.Protocol;
using System.Net;

public class CSessionKeyEnvelope : ClientEnvelope
{
    public CSessionKeyEnvelope()
        : base()
    {
    }

    public override ClientMessageType PacketType
    {
        get { return ClientMessageType.SessionKey; }
    }

    public override void Handle()
    {
        var sessionKeyClient = this.Packet as CSessionKey;
        // HostToNetworkOrder reverses the byte order of the 64-bit key on a little-endian host.
        // The casts to long and back keep the bit pattern unchanged.
        var sessionKey = (ulong)IPAddress.HostToNetworkOrder((long)sessionKeyClient.sessionKey);

        Network.ReceivedSessionKey(sessionKey);
    }

    //-----------------------------------------------------------------------
    // FACTORY METHODS
    //-----------------------------------------------------------------------

    public override ClientEnvelope Create(object packet)
    {
        var envelope = new CSessionKeyEnvelope();
        envelope.Packet = packet;
        return envelope;
    }
}
