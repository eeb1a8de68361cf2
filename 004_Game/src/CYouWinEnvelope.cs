/*
 * Handles a PvP win. It marks the last battle over and grants soft money from
 * PlayerSettings.PvpWinSoftMoney plus the packet's experience, then saves progress. It then tells
 * the current game about the win if it is an online one.
 */
using Elsarex.Net.Protocol;

public class CYouWinEnvelope : ClientEnvelope {
  public CYouWinEnvelope() {
  }

  public override ClientMessageType PacketType {
    get {
      return ClientMessageType.YouWin;
    }
  }

  public static void Handle(CYouWin packet) {
      Network.LastPvpBattleIsOver = true;

      Local.PlayerProgress.Instance.TakeReward(
          new Local.Reward(SingletonBehaviour<Base.PlayerSettings>.Instance.PvpWinSoftMoney, packet.exp, 0, new Base.ItemSettings[0], new Base.HeroSettings[0]));
      // Progress is saved before the game is notified, so the reward persists even when no online
      // game is running.
      Local.PlayerProgress.Instance.Save();

      if (Battle.Game.Instance is Battle.GameOnline) {
          (Battle.Game.Instance as Battle.GameOnline).YouWin(packet);
      }
    }

  public override void Handle() {
    Handle((CYouWin) Packet);
  }

  public override ClientEnvelope Create(object packet) {
    return new CYouWinEnvelope {Packet = packet};
  }
}
