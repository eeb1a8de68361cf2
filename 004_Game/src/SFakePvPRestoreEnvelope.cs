/*
 * Asks the server to restore a fake PvP match, sending a packet with restore set to true.
 */
using Elsarex.Net.Protocol;

public sealed class SFakePvPRestoreEnvelope : ServerEnvelope {
  public SFakePvPRestoreEnvelope() {
    SFakePvPRestore packet = new SFakePvPRestore {
      restore = true
    };

    Packet = packet;
  }

  public override ServerMessageType PacketType {
    get {
      return ServerMessageType.FakePvPRestore;
    }
  }
}
