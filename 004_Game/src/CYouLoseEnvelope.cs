/*
 * Handles a PvP loss. It marks the last battle over and grants and saves the packet's experience,
 * with zero for the other amounts and no items or heroes. It then tells the current game about the
 * loss if it is an online one.
 */
using Elsarex.Net.Protocol;

public class CYouLoseEnvelope : ClientEnvelope {
  public CYouLoseEnvelope() {
  }

  public override ClientMessageType PacketType {
    get {
      return ClientMessageType.YouLose;
    }
  }

  /// <summary>
  /// Static, so a CYouLose packet can be handled without an envelope instance.
  /// </summary>
  public static void Handle(CYouLose packet) {
    Network.LastPvpBattleIsOver = true;

    Local.PlayerProgress.Instance.TakeReward(new Local.Reward(0, packet.exp, 0, new Base.ItemSettings[0], new Base.HeroSettings[0]));
    Local.PlayerProgress.Instance.Save();

    if (Battle.Game.Instance is Battle.GameOnline) {
      (Battle.Game.Instance as Battle.GameOnline).YouLose(packet);
    }
  }

  public override void Handle() {
    Handle((CYouLose) Packet);
  }

  public override ClientEnvelope Create(object packet) {
    return new CYouLoseEnvelope {Packet = packet};
  }
}
