/*
 * Sends the given player info to the server as a PlayerInfo message.
 */
using Elsarex.Net.Protocol;

public sealed class SPlayerInfoEnvelope : ServerEnvelope {
  public SPlayerInfoEnvelope(PlayerInfo info) {
    SPlayerInfo packet = new SPlayerInfo {
      playerInfo = info
    };

    Packet = packet;
  }

  public override ServerMessageType PacketType {
    get {
      return ServerMessageType.PlayerInfo;
    }
  }
}
