
/// <summary>
/// Starts an online PvP battle when the server signals it. It stamps the start time, tells the
/// loading window (if open) to start the battle, and waits in a global coroutine for a game
/// instance. It then creates the enemy, approves the start with the battle controller, and starts
/// the match with the server's field, rune weights and game number, which is logged.
/// </summary>
public class CStartPvPEnvelope : ClientEnvelope {

  public CStartPvPEnvelope() {
  }

  public override ClientMessageType PacketType {
    get {
      return ClientMessageType.StartPvP;
    }
  }

  public override void Handle() {
    // This stamp is sent back as pvpStartedMs in every SGameStateEnvelope.
    Network.PvpStartedTime = Network.CurrentTimeMillis;
    var window = Match3.Game.Interface.Get<Match3.Game.Interfaces.ILoadingPvP>();
    if (window != null) {
      window.StartBattle();
    }
    Match3.Game.Utils.Coroutiner.Global.Start(OnGameExist());
  }

  public override ClientEnvelope Create(object packet) {
    return new CStartPvPEnvelope {Packet = packet};
  }

  private System.Collections.IEnumerator OnGameExist() {
    while (Battle.Game.Instance == null) {
      yield return null;
    }
    Elsarex.Net.Protocol.CStartPvP packet = (Elsarex.Net.Protocol.CStartPvP) Packet;

    Battle.GameOnlineUtils.InvokeActionForGameOnlineIfExists(game => {
      game.CreateEnemy(packet);
      Match3.Game.Interface.Get<Match3.Game.Interfaces.IBattleController>().ApproveOnlineBattleStartRequest();
      game.OnStartPvP(packet.field, packet.runeWeights, packet.gameNumber);
      Match3.Debug.MoveLog.Add("Сид сервера: " + packet.gameNumber);
    });
  }
}
