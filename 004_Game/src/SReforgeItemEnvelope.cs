/*
 * Asks the server to reforge the item with the given id, sending the player's info with the
 * request.
 */
using Elsarex.Net.Protocol;

public class SReforgeItemEnvelope : ServerEnvelope {
  public SReforgeItemEnvelope(long itemId, PlayerInfo playerInfo) {
    SReforgeItem packet = new SReforgeItem() {
      itemId = itemId,
      playerInfo = playerInfo
    };

    Packet = packet;
  }

  public override ServerMessageType PacketType {
    get {
      return ServerMessageType.ReforgeItem;
    }
  }
}
