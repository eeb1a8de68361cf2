
/// <summary>
/// Applies a server game-state snapshot to the running PvP game, ignoring it for other game types.
/// When timerMs is zero or less it also reports that animations are over, and it always asks for
/// the next update.
/// </summary>
internal sealed class CGameStateEnvelope : ClientEnvelope {
  public CGameStateEnvelope() {}

  public override ClientMessageType PacketType {
    get {
      return ClientMessageType.GameState;
    }
  }

  public override ClientEnvelope Create(object packet) {
    return new CGameStateEnvelope {Packet = packet};
  }

  public override void Handle() {
    var game = Battle.Game.Instance as Battle.GameOnlinePvP;
    if (game != null) {
      var packet = (Elsarex.Net.Protocol.CGameState) Packet;
      game.Synchronize(packet);
      if (packet.timerMs <= 0) {
        new Net.Envelopes.Server.SAnimationsOverEnvelope().Send();
      }
      new SUpdateEnvelope().Send();
    }
  }
}
