/*
 * Asks the server to grant the item with the given prototype id, sent as a ReceiveItem message.
 */
using Elsarex.Net.Protocol;

public class SCheatReceiveItemEnvelope : ServerEnvelope {
  public SCheatReceiveItemEnvelope(int prototypeId) {
    SCheatReceiveItem packet = new SCheatReceiveItem() {
      prototypeId = prototypeId
    };

    Packet = packet;
  }

  public override ServerMessageType PacketType {
    get {
      return ServerMessageType.ReceiveItem;
    }
  }
}
