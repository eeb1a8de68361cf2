/*
 * Asks the server to sell the item with the given id.
 */
using Elsarex.Net.Protocol;

public class SSellItemEnvelope : ServerEnvelope {
  public SSellItemEnvelope(long itemId) {
    SSellItem packet = new SSellItem() {
      itemId = itemId
    };

    Packet = packet;
  }

  public override ServerMessageType PacketType {
    get {
      return ServerMessageType.SellItem;
    }
  }
}
