/*
 * Invalidates the network session on every SessionInvalid packet. The needReauth flag only decides
 * whether a warning about multiple connections to one account is logged first.
 */
using Debug = Match3.Debug;
using Elsarex.Net.Protocol;
using Local;

public class CSessionInvalidEnvelope : ClientEnvelope
{
	public override ClientMessageType PacketType {
		get { return ClientMessageType.SessionInvalid; }
	}

	public override void Handle()
	{
        var invalidate = (CSessionInvalid)Packet;

	    if (!invalidate.needReauth)
	    {
	        Debug.LogWarningF("Multiple connections to one account. Invalidate session.");
	    }

        Network.InvalidateSession();
	}

	public override ClientEnvelope Create(object packet)
	{
		return new CSessionInvalidEnvelope { Packet = packet };
	}
}
