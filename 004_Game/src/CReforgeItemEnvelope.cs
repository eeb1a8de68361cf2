/*
 * Hands the reforge result to PlayerProgress.CompleteReforge: whether the reforge succeeded,
 * whether the profile succeeded, and the returned item.
 */
using Elsarex.Net.Protocol;
using Local;

public class CReforgeItemEnvelope : ClientEnvelope
{
	public override ClientMessageType PacketType {
		get { return ClientMessageType.ReforgeItem; }
	}

	public override void Handle()
	{
		var envelope = (CReforgeItem)Packet;
        PlayerProgress.Instance.CompleteReforge(envelope.reforgeOk, envelope.profileOk, envelope.item);
	}

	public override ClientEnvelope Create(object packet)
	{
		return new CReforgeItemEnvelope() { Packet = packet };
	}
}
