/*
 * Asks the server to buy inventory slots; the request packet carries no fields of its own.
 */
using Elsarex.Net.Protocol;

public sealed class SBuyInventoryEnvelope : ServerEnvelope {
  public SBuyInventoryEnvelope() {
    SBuyInventory packet = new SBuyInventory();
    Packet = packet;
  }

  public override ServerMessageType PacketType {
    get {
      return ServerMessageType.BuyInventorySlots;
    }
  }
}
