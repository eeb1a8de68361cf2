/*
 * Tells the server that the player gives up the current match, with giveUp set to true.
 */
using Elsarex.Net.Protocol;

public class SGiveUpEnvelope : ServerEnvelope {
  public SGiveUpEnvelope() {
    SGiveUp packet = new SGiveUp {
      giveUp = true
    };

    Packet = packet;
  }

  public override ServerMessageType PacketType {
    get {
      return ServerMessageType.GiveUp;
    }
  }
}
