/*
 * Follows the same flow as the known-player reply, plus a secure id. The session key, secure id
 * and player info are stored on Network before the shared init handling runs.
 */
using System.Net;
using Elsarex.Net.Protocol;
using Local;
using Match3.Game.Interfaces;
using Net.Envelopes.Server;
using UnityEngine;

public class CNewPlayerEnvelope : ClientEnvelope
{
	public override ClientMessageType PacketType {
		get { return ClientMessageType.NewPlayer; }
	}

    public override void Handle()
    {
        var newPlayer = (CNewPlayer)Packet;
        // The key is byte-swapped to network order, as in the known-player handler.
        Network.ReceivedSessionKey((ulong)IPAddress.HostToNetworkOrder((long)newPlayer.sessionKey));
        Network.ReceivedPlayerSecure(newPlayer.secureId);
        Network.ReceivedPlayerInfo(newPlayer.playerInfo);

        CInitEnvelope.Handle(newPlayer.init);
    }

    public override ClientEnvelope Create(object packet)
    {
        return new CNewPlayerEnvelope() {Packet = packet};
    }
}
