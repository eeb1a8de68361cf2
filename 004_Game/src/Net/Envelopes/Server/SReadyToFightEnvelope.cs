/*
 * Replies to an opponent offer: true accepts the fight and false declines it, as sent by
 * CReadyToFightEnvelope's buttons and timer.
 */
namespace Net.Envelopes.Server {
  using Elsarex.Net.Protocol;

  public class SReadyToFightEnvelope : ServerEnvelope {
    public SReadyToFightEnvelope(bool ready) {
      SReadyToFight packet = new SReadyToFight {
        ready = ready
      };

      Packet = packet;
    }

    public override ServerMessageType PacketType {
      get {
        return ServerMessageType.ReadyToFight;
      }
    }
  }
}
