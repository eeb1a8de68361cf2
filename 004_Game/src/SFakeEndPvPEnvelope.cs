/*
 * Reports the end of a fake PvP match to the server: whether the player won, and the surrend flag.
 */
using Elsarex.Net.Protocol;

public sealed class SFakeEndPvPEnvelope : ServerEnvelope {
  public SFakeEndPvPEnvelope(bool win, bool surrend) {
    SFakeEndPvP packet = new SFakeEndPvP {
      win = win,
      surrend = surrend
    };

    Packet = packet;
  }

  public override ServerMessageType PacketType {
    get {
      return ServerMessageType.FakeEndPvP;
    }
  }
}
