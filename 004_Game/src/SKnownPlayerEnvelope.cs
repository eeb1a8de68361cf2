/*
 * Logs in a returning player by sending the secure id, locale, client platform and player info.
 * The hashed config list from SInitEnvelope.AllConfigs is appended after the packet is built.
 */
using Elsarex.Net.Protocol;

public class SKnownPlayerEnvelope : ServerEnvelope {

  public SKnownPlayerEnvelope(string playerSecure, LocaleInfo localeInfo, PlayerInfo info) {
    SKnownPlayer packet = new SKnownPlayer() {
      secureId = playerSecure,
      localeInfo = localeInfo,
      clientInfo = Network.ClientPlatformInfo,
      playerInfo = info,
    };

    Packet = packet;
    (Packet as SKnownPlayer).configs.AddRange(SInitEnvelope.AllConfigs);
  }

  public override ServerMessageType PacketType {
    get {
      return ServerMessageType.KnownPlayer;
    }
  }
}
