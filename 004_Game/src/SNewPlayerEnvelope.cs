/*
 * Registers a new player by sending locale, player info, firstDate and client platform info. The
 * hashed config list from SInitEnvelope.AllConfigs is appended after the packet is built.
 */
using Elsarex.Net.Protocol;

public class SNewPlayerEnvelope : ServerEnvelope {

  public SNewPlayerEnvelope(LocaleInfo localeInfo, PlayerInfo info, long firstDate) {
    SNewPlayer packet = new SNewPlayer() {
      localeInfo = localeInfo,
      playerInfo = info,
      firstDate = firstDate,
      clientInfo = Network.ClientPlatformInfo
    };

    Packet = packet;
    (Packet as SNewPlayer).configs.AddRange(SInitEnvelope.AllConfigs);
  }

  public override ServerMessageType PacketType {
    get {
      return ServerMessageType.NewPlayer;
    }
  }
}
