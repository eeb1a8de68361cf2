/*
 * Requests the game state, sending the PvP start time and a sent-at timestamp. Send refreshes the
 * timestamp, so a reused envelope reports when it actually went out rather than when it was built.
 */
using Elsarex.Net.Protocol;

internal sealed class SGameStateEnvelope : ServerEnvelope {
  public SGameStateEnvelope() {
    SGameState packet = new SGameState() {
      pvpStartedMs = Network.PvpStartedTime,
      sendedMs = Network.CurrentTimeMillis,
    };

    Packet = packet;
  }

  public override ServerMessageType PacketType {
    get {
      return ServerMessageType.GameState;
    }
  }

  public override void Send() {
    (Packet as SGameState).sendedMs = Network.CurrentTimeMillis;
    base.Send();
  }
}
