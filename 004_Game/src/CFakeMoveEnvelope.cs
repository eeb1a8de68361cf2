/*
 * Passes the server time from a fake-move packet to the running game when that game is a
 * GameOnlineFakePvP, and only then ends its wait for the server. With any other game type, or no
 * game, the packet is dropped.
 */
using Battle;
using Battle.AnimationTask;
using Analytics;
using Elsarex.Net.Protocol;
using Local;
using Match3.Game;
using Match3.Game.Interfaces;
using Battle.Player.Abilities;
using Cheats;
using Match3;
using Match3.Game.Quest;
using Net.Envelopes.Server;
using UnityEngine;
using Debug = Match3.Debug;

public sealed class CFakeMoveEnvelope : ClientEnvelope
{
	public override ClientMessageType PacketType {
		get { return ClientMessageType.FakeMove; }
	}

	public override void Handle()
	{
	    var game = SingletonBehaviour<Game>.Instance as GameOnlineFakePvP;
        
        if (game != null)
	    {
	        game.SetServerTime((Packet as CFakeMove).serverTime);
	        game.EndWaitServer();
	    }
	}

	public override ClientEnvelope Create(object packet)
	{
		return new CFakeMoveEnvelope() { Packet = packet };
	}
}
