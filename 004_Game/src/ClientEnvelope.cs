/*
 * A prototype's Create wraps a packet in a new envelope, whose Handle then processes it.
 */
using Elsarex.Net.Protocol;

public abstract class ClientEnvelope
{
	public object Packet
	{
		get;
		protected set;
	}

	public abstract ClientMessageType PacketType
	{
		get;
	}

	public abstract void Handle();

	public abstract ClientEnvelope Create(object packet);

	protected ClientEnvelope()
	{
	}
}
