/*
 * Asks the server to buy chests, sending the requested amount along with the player's info.
 */
using Elsarex.Net.Protocol;

public class SBuyChestEnvelope : ServerEnvelope {
  public SBuyChestEnvelope(int amount, PlayerInfo playerInfo) {
    SBuyChest packet = new SBuyChest {
      amount = amount,
      playerInfo = playerInfo
    };

    Packet = packet;
  }

  public override ServerMessageType PacketType {
    get {
      return ServerMessageType.BuyChest;
    }
  }
}
