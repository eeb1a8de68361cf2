/*
 * Asks the server for the next update. A static sent flag stops SendSUpdateIfNeeded from issuing a
 * second request while one is outstanding. The flag is set when it sends, and cleared when the
 * envelope is done, when Network.Send fails, or when the online game is already over.
 */
using Elsarex.Net.Protocol;

public class SUpdateEnvelope : ServerEnvelope {

  public SUpdateEnvelope() {
    SUpdate packet = new SUpdate {
      upd = true
    };

    Packet = packet;
  }
    
    private static bool sent = false;

  public override ServerMessageType PacketType {
    get {
      return ServerMessageType.Update;
    }
  }
    
    public static void SendSUpdateIfNeeded() {
        if (!sent) {
            sent = true;
            new SUpdateEnvelope().Send();
        } else {
            Match3.Debug.Log("Not sending another supdate");
        }
    }

  /// <summary>
  /// Direct Send calls, such as those from SMoveEnvelope, skip the flag check but still clear the
  /// flag on game over or on a failed send.
  /// </summary>
  public override void Send() {
      if (Battle.Game.Instance is Battle.GameOnline) {
          if (Battle.Game.Instance.IsOver) {
              sent = false;
              return;
          }
      }
      if (!Network.Send(this, Fast)) {
          sent = false;
      }
  }
    
    /// <summary>
    /// Clearing here lets the next SendSUpdateIfNeeded send once the outstanding request has been
    /// handled.
    /// </summary>
    public override void Done() {
        base.Done();
        sent = false;
    }
}
