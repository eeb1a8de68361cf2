/*
 * Builds one statistics message that lists the given play sessions. Each entry carries the
 * session's start time, end time and the client platform info, and each session is logged as it is
 * added. An empty list yields a message with no sessions, and a null list throws in the foreach.
 */
namespace Net.Envelopes.Server {
  using Elsarex.Net.Protocol;
  using Statistics;
  using System.Collections.Generic;

  public class SStatisticsSession : ServerEnvelope {
    public SStatisticsSession(List<Session> sessions) {
      Elsarex.Net.Protocol.SStatisticsSession packet = new Elsarex.Net.Protocol.SStatisticsSession();
      foreach(Session session in sessions) {
        Debug.LogF("SStatisticsSession: Send session to server = from {0} to {1}", session.StartTime, session.EndTime);
        packet.sessions.Add(new StatisticsSessionInfo() {
          sessionStartTime = session.StartTime,
          sessionEndTime = session.EndTime,
          clientInfo = Network.ClientPlatformInfo
        });
      }

      Packet = packet;
    }

    public override ServerMessageType PacketType {
      get {
        return ServerMessageType.StatisticsSession;
      }
    }
  }
}
