/*
 * Binds the ReceiveItem message to an envelope. Handle is not overridden, so received packets get
 * the base ClientEnvelope behaviour.
 */
using Battle;
using Battle.AnimationTask;
using Battle.Player;
using Elsarex.Net.Protocol;
using Local;
using Match3.Game;
using Match3.Game.Interfaces;
using UnityEngine;
using Debug = Match3.Debug;

public class CReceiveItemEnvelope : ClientEnvelope
{
	public override ClientMessageType PacketType {
		get { return ClientMessageType.ReceiveItem; }
	}

	public override ClientEnvelope Create(object packet)
	{
		return new CReceiveItemEnvelope() { Packet = packet };
	}
}
