/*
 * Tells the server that the client's animations have finished. The message is sent only while the
 * current game is an online one that is not over; otherwise it is dropped.
 */
using Elsarex.Net.Protocol;

namespace Net.Envelopes.Server {
  public class SAnimationsOverEnvelope : ServerEnvelope {
    public SAnimationsOverEnvelope() {
      SAnimationsOver packet = new SAnimationsOver {
        nothing = true
      };

      Packet = packet;
    }

    public override ServerMessageType PacketType {
      get {
        return ServerMessageType.AnimationsOver;
      }
    }

    public override void Send() {
      if (Battle.Game.Instance is Battle.GameOnline && !Battle.Game.Instance.IsOver) {
        base.Send();
      }
    }
  }
}
