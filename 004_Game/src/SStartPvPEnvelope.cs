/*
 * Joins the PvP queue by sending player info; CReturnPvPQueueEnvelope builds it from the
 * serialized current profile.
 */
using Elsarex.Net.Protocol;

public sealed class SStartPvPEnvelope : ServerEnvelope {
  public SStartPvPEnvelope(PlayerInfo info) {
    SStartPvP packet = new SStartPvP {
      info = info
    };

    Packet = packet;
  }

  public override ServerMessageType PacketType {
    get {
      return ServerMessageType.StartPvP;
    }
  }
}
