/*
 * Handles a move relayed by the server, but only when an online game exists. It first requests
 * further updates. If yourTurnLast is clear, it replays the opponent's swap at the given position
 * and direction; otherwise it decrements the game's sync counter. It then applies the attached
 * game state.
 */
using Elsarex.Net.Protocol;

public class CMoveEnvelope : ClientEnvelope {

  public CMoveEnvelope() {
  }

  public override ClientMessageType PacketType {
    get {
      return ClientMessageType.Move;
    }
  }

  public override void Handle() {
    CMove packet = (CMove) Packet;

    Battle.GameOnlineUtils.InvokeActionForGameOnlineIfExists(game => {
      game.RequestNewUpdates();
      if (!packet.yourTurnLast) {
        game.EnemyMoveReceived(packet.move.position.x, packet.move.position.y, packet.move.direction);
      } else {
        game.DecrementSyncCounter();
      }
      game.Synchronize(packet.gameState);
    });

  }

  public override ClientEnvelope Create(object packet) {
    return new CMoveEnvelope {Packet = packet};
  }
}
