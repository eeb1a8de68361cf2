/*
 * Logs in a returning player by storing the session key and player info on Network, then running
 * the shared init handling.
 */
using System.Net;
using Elsarex.Net.Protocol;
using Local;
using Net.Envelopes.Server;

public class CKnownPlayerEnvelope : ClientEnvelope
{
    public override ClientMessageType PacketType {
        get { return ClientMessageType.KnownPlayer; }
    }

    public override void Handle()
    {
        var envelope = (CKnownPlayer)Packet;

        // On a little-endian host the key's bytes are reversed, so 0x0102030405060708 becomes
        // 0x0807060504030201.
        Network.ReceivedSessionKey((ulong)IPAddress.HostToNetworkOrder((long)envelope.sessionKey));
        Network.ReceivedPlayerInfo((Packet as CKnownPlayer).playerInfo);

        CInitEnvelope.Handle(envelope.init);
    }

    public override ClientEnvelope Create(object packet)
    {
        return new CKnownPlayerEnvelope {Packet = packet};
    }
}
