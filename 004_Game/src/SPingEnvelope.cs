/*
 * Pings the server, reporting the client build as the fixed string 0.0.1.
 */
using Elsarex.Net.Protocol;

public class SPingEnvelope : ServerEnvelope {

  public SPingEnvelope() {
    Packet = new SPing {clientBuild = "0.0.1"};
  }

  public override ServerMessageType PacketType {
    get {
      return ServerMessageType.Ping;
    }
  }
}
