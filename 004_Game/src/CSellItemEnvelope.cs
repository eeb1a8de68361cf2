/*
 * Binds SellItem to an envelope without its own Handle, so the base ClientEnvelope handling
 * applies.
 */
using Cheats;
using Elsarex.Net.Protocol;
using Local;

public class CSellItemEnvelope : ClientEnvelope
{
	public override ClientMessageType PacketType {
		get { return ClientMessageType.SellItem; }
	}

	public override ClientEnvelope Create(object packet)
	{
		return new CSellItemEnvelope { Packet = packet };
	}
}
