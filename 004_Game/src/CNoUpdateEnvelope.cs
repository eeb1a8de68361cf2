
/// <summary>
/// Answers a server reply that carries no update by asking the online game, if one exists, to
/// request new updates again.
/// </summary>
public class CNoUpdateEnvelope : ClientEnvelope {

  public CNoUpdateEnvelope() {
  }

  public override ClientMessageType PacketType {
    get {
      return ClientMessageType.NoUpdate;
    }
  }

  public override void Handle() {
    Battle.GameOnlineUtils.InvokeActionForGameOnlineIfExists(online => { online.RequestNewUpdates(); });
  }

  public override ClientEnvelope Create(object packet) {
    return new CNoUpdateEnvelope {Packet = packet};
  }
}
