/*
 * Tells the server that the player is leaving PvP, with dontWaitForOpponent always set.
 */
using Elsarex.Net.Protocol;

public class SExitPvPEnvelope : ServerEnvelope {
  public SExitPvPEnvelope() {
    SExitPvP packet = new SExitPvP {
      dontWaitForOpponent = true
    };

    Packet = packet;
  }

  public override ServerMessageType PacketType {
    get {
      return ServerMessageType.ExitPvP;
    }
  }
}
