/*
 * Sends a fake PvP sync request with sync set to true; its Send override only forwards to the base
 * send.
 */
using Elsarex.Net.Protocol;

public sealed class SFakeSyncEnvelope : ServerEnvelope {
  public SFakeSyncEnvelope() {
    SFakeSync packet = new SFakeSync() {
      sync = true,
    };

    Packet = packet;
  }

  public override ServerMessageType PacketType {
    get {
      return ServerMessageType.FakeSync;
    }
  }
    
  public override void Send()
    {
    base.Send();
  }
}
