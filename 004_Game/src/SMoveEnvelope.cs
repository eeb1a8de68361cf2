/*
 * Sends the player's rune swap to the server. Right after it, an SUpdateEnvelope goes out, so the
 * resulting update is requested in the same step.
 */
using Elsarex.Net.Protocol;

public class SMoveEnvelope : ServerEnvelope {
  public SMoveEnvelope(int runeX, int runeY, MoveDirection direction) {
    SMove packet = new SMove {
      move = new RuneMovement {
        position = new Position {
          x = runeX,
          y = runeY
        },
        direction = direction
      }
    };

    Packet = packet;
  }

  public override ServerMessageType PacketType {
    get {
      return ServerMessageType.Move;
    }
  }

  public override void Send() {
    base.Send();
    new SUpdateEnvelope().Send();
  }
}
