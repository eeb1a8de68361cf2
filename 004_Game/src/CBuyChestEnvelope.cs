/*
 * Handles the server's reply to a chest purchase by logging it and passing the packet's status and
 * chests to PlayerProgress.ApprovePortalUsage.
 */
using Elsarex.Net.Protocol;
using Local;
using UnityEngine;
using Debug = Match3.Debug;
using ChestType = Elsarex.Net.Protocol.ChestType;

public class CBuyChestEnvelope : ClientEnvelope
{
	public override ClientMessageType PacketType {
		get { return ClientMessageType.BuyChest; }
	}

	public override void Handle()
	{
	    Debug.Log("Received chests...");
	    var envelope = (CBuyChest) Packet;
	    PlayerProgress.Instance.ApprovePortalUsage(envelope.status, envelope.chests);
	}

	public override ClientEnvelope Create(object packet)
	{
		return new CBuyChestEnvelope() { Packet = packet };
	}
}
