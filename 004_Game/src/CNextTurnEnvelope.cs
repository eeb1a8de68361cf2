
/// <summary>
/// Passes a turn change to the online game, with whose turn it is and whether the timer was
/// interrupted. While the PvP loading window is open, a global coroutine holds the turn until the
/// game and its enemy exist. Otherwise the turn is applied at once if a game exists, and dropped if
/// not.
/// </summary>
public class CNextTurnEnvelope : ClientEnvelope {
  public CNextTurnEnvelope() {
  }

  public override ClientMessageType PacketType {
    get {
      return ClientMessageType.NextTurn;
    }
  }

  public override ClientEnvelope Create(object packet) {
    return new CNextTurnEnvelope {Packet = packet};
  }

  public override void Handle() {
    var loading = Match3.Game.Interface.Get<Match3.Game.Interfaces.ILoadingPvP>();
    if (loading != null) {
      Match3.Game.Utils.Coroutiner.Global.Start(OnGameExist());
    } else {
      if (Battle.Game.Instance != null) {
        HandleInternal();
      }
    }
  }

  private void HandleInternal() {
    Elsarex.Net.Protocol.CNextTurn packet = (Elsarex.Net.Protocol.CNextTurn) Packet;
    Battle.GameOnlineUtils.InvokeActionForGameOnlineIfExists(game => {
      game.NextTurnReceived(packet.yourTurn, packet.timerInterrupted);
    });
  }

  private System.Collections.IEnumerator OnGameExist() {
    // Re-checks on each coroutine step, because the turn cannot be applied before both the game
    // and its Enemy are created.
    while (Battle.Game.Instance == null || Battle.Game.Instance.Enemy == null) {
      yield return null;
    }
    HandleInternal();
  }
}
