/*
 * Forwards the server time in a fake-sync packet to GameOnlineFakePvP.SyncWithServer. Unlike the
 * fake-move handler, it does not end a server wait, and other game types ignore the packet.
 */
using Battle;
using Elsarex.Net.Protocol;
using Battle.Player.Abilities;
using Cheats;
using Match3;
using UnityEngine;
using Debug = Match3.Debug;

public sealed class CFakeSyncEnvelope : ClientEnvelope
{
	public override ClientMessageType PacketType {
		get { return ClientMessageType.FakeSync; }
	}

	public override void Handle()
	{
	    var game = SingletonBehaviour<Game>.Instance as GameOnlineFakePvP;

        if (game != null)
            game.SyncWithServer((Packet as CFakeSync).serverTime);

	}

	public override ClientEnvelope Create(object packet)
	{
		return new CFakeSyncEnvelope() { Packet = packet };
	}
}
