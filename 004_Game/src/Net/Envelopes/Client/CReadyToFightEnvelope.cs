/*
 * Drives the opponent-found step of PvP matchmaking. When the server offers an opponent, the open
 * loading window shows that enemy, and the reply is decided by its buttons: Ready and the
 * PairWaitTime timer accept, Skip declines, and Cancel leaves PvP. With no window open, the offer
 * is declined at once. A second envelope puts the player back in the PvP queue with the current
 * profile.
 */
using System;
using Elsarex.Net.Protocol;
using Local;
using Match3.Game.Interfaces;
using Match3.Game.Utils;
using Net.Envelopes.Server;

namespace Net.Envelopes.Client {

  public class CReadyToFightEnvelope : ClientEnvelope {
    public CReadyToFightEnvelope() {}

    public override ClientMessageType PacketType {
      get {
        return ClientMessageType.ReadyToFight;
      }
    }

    public override ClientEnvelope Create(object packet) {
      return new CReadyToFightEnvelope {Packet = packet};
    }

    /// <summary>
    /// Handle to the auto-accept coroutine, kept so that any button can abort it.
    /// </summary>
    private System.Collections.IEnumerator readyTimer = null;

    public override void Handle() {
      var window = Match3.Game.Interface.Get<ILoadingPvP>();
      if (window != null) {
        window.OnSkipButton += Window_OnSkipButton;
        window.OnReadyButton += Window_OnReadyButton;
        window.OnCancelButton += Window_OnCancelButton;
        window.EnemyFinded(GetEnemy((CReadyToFight) Packet));
        // If no button is pressed within PairWaitTime unscaled seconds, ReadyTimer accepts on the
        // player's behalf.
        Match3.Game.Utils.Coroutiner.Global.Start(
          readyTimer = ReadyTimer(SingletonBehaviour<Base.ServerSettings>.Instance.PairWaitTime, window)
        );
      } else {
        new SReadyToFightEnvelope(false).Send();
      }
      Network.LastPvpBattleIsOver = false;
    }

    private void UnsubscriveFromWindow(ILoadingPvP window) {
      window.OnSkipButton -= Window_OnSkipButton;
      window.OnReadyButton -= Window_OnReadyButton;
      window.OnCancelButton -= Window_OnCancelButton;
    }

    private void Window_OnCancelButton(ILoadingPvP window) {
      // Every handler unsubscribes first, so the three buttons and the timer produce a single
      // reply.
      UnsubscriveFromWindow(window);
      window.BlockButtons();
      new SExitPvPEnvelope().Send();
      Match3.Game.Utils.Coroutiner.Global.Abort(readyTimer);
    }

    private void Window_OnReadyButton(ILoadingPvP window) {
      UnsubscriveFromWindow(window);
      window.BlockButtons();
      new SReadyToFightEnvelope(true).Send();
      Match3.Game.Utils.Coroutiner.Global.Abort(readyTimer);
    }

    private void Window_OnSkipButton(ILoadingPvP window) {
      UnsubscriveFromWindow(window);
      // Skip declines without blocking the buttons, unlike Ready and Cancel.
      new SReadyToFightEnvelope(false).Send();
      Match3.Game.Utils.Coroutiner.Global.Abort(readyTimer);
    }

    private PlayerProgress GetEnemy(CReadyToFight packet) {
      // Enemy heroes are placed by positionInSquad, so each position must lie in 0..Count-1; a
      // hero with no data leaves its slot null.
      var senhi = new HeroProgress[packet.enemyHeroes.Count];
      foreach (var n in packet.enemyHeroes) {
        senhi[n.positionInSquad] = n.heroData == null ? null : Manager.DeserializeHero(n.heroData);
      }
      return new PlayerProgress(0,
        packet.enemyGrade, packet.enemyRank, 0, 0,
        packet.enemyName, new SquadProgress(senhi), new InventoryProgress(new InventorySlot[] {}), new System.Collections.Generic.HashSet<HeroProgress>(),
        5, null, packet.enemyWinstrick, DateTime.Now);
    }

    private System.Collections.IEnumerator ReadyTimer(float delay, ILoadingPvP window) {
      yield return new Match3.WaitForUnscaledSeconds(delay);
      // Cleared before accepting, so the Abort in Window_OnReadyButton no longer refers to this
      // coroutine.
      readyTimer = null;
      Window_OnReadyButton(window);
    }
  }

  public class CReturnPvPQueueEnvelope : ClientEnvelope {
    public CReturnPvPQueueEnvelope() {}

    public override ClientMessageType PacketType {
      get {
        return ClientMessageType.ReturnPvpQueue;
      }
    }

    public override void Handle() {
      new SStartPvPEnvelope(Manager.SerializeProfile(PlayerProgress.Instance)).Send();
      Network.LastPvpBattleIsOver = false;
    }

    public override ClientEnvelope Create(object packet) {
      return new CReturnPvPQueueEnvelope {Packet = packet};
    }
  }
}
