/*
 * Sends a rune swap for a fake PvP match, given as a board position and a direction. After the
 * base send, if the current game is a fake PvP game, it starts that game's server wait, so the
 * wait begins only once the move has gone out.
 */
using Elsarex.Net.Protocol;

public sealed class SFakeMoveEnvelope : ServerEnvelope {
  public SFakeMoveEnvelope(int runeX, int runeY, MoveDirection direction) {
    SFakeMove packet = new SFakeMove {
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
      return ServerMessageType.FakeMove;
    }
  }

  public override void Send() {
    base.Send();
    if (Battle.Game.Instance is Battle.GameOnlineFakePvP) {
      (Battle.Game.Instance as Battle.GameOnlineFakePvP).StartWaitServer();
    }
  }
}
