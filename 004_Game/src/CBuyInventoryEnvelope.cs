/*
 * Applies the server's answer to an inventory slot purchase by passing only the packet's status to
 * PlayerProgress.CompleteBuyInventorySlots.
 */
using Elsarex.Net.Protocol;
using Local;

public sealed class CBuyInventoryEnvelope : ClientEnvelope
{
	public override ClientMessageType PacketType {
		get { return ClientMessageType.BuyInventory; }
	}

	public override void Handle()
    {
        PlayerProgress.Instance.CompleteBuyInventorySlots(((CBuyInventory) Packet).status);
	}

	public override ClientEnvelope Create(object packet)
	{
		return new CBuyInventoryEnvelope() { Packet = packet };
	}
}
