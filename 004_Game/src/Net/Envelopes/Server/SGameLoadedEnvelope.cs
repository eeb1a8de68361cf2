/*
 * Tells the server that the game has loaded, sending a packet with loaded set to true.
 */
using Elsarex.Net.Protocol;

namespace Net.Envelopes.Server {
  public class SGameLoadedEnvelope : ServerEnvelope {
    public SGameLoadedEnvelope() {
      SGameLoaded packet = new SGameLoaded {
        loaded = true
      };

      Packet = packet;
    }

    public override ServerMessageType PacketType {
      get {
        return ServerMessageType.GameLoaded;
      }
    }
  }
}
