/*
 * On time-over, GameOnlineUtils.InvokeActionForGameOnlineIfExists gets an action for the online
 * PvP game. The action disables moves and abilities first and then requests new updates, so input
 * is stopped before fresh state is asked for.
 */
using Battle;
using Elsarex.Net.Protocol;

namespace Net.Envelopes.Client
{
    public class CTimeIsOverEnvelope : ClientEnvelope
    {
        public override ClientMessageType PacketType
        {
            get { return ClientMessageType.TimeIsOver; }
        }

        public override void Handle()
        {
            GameOnlineUtils.InvokeActionForGameOnlineIfExists((GameOnlinePvP online) =>
            {
                online.DisableMovesAndAbilities();
                online.RequestNewUpdates();
            });
        }

        public override ClientEnvelope Create(object packet)
        {
            return new CTimeIsOverEnvelope() {Packet = packet};
        }
    }
}
