/*
 * Logs a server internal error together with its tryLater flag and passes the flag to
 * Network.RecievedServerError. Nothing else is changed here.
 */
using Cheats;
using Elsarex.Net.Protocol;
using Local;
using Match3.Game.Interfaces;
using Debug = Match3.Debug;

public class CInternalErrorEnvelope : ClientEnvelope
{
	public override ClientMessageType PacketType {
		get { return ClientMessageType.InternalError; }
	}

    public override void Handle()
    {
        var envelope = (CInternalError)Packet;
        Debug.LogErrorF("Net: CInternalError received, tryLater = {0}", envelope.tryLater);
        Network.RecievedServerError(envelope.tryLater);
    }

    public override ClientEnvelope Create(object packet)
    {
        return new CInternalErrorEnvelope {Packet = packet};
    }
}
