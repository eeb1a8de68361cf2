/*
 * Abstract base for online battle sessions: passes the bot flag to Session, declares a waiting
 * event and keeps the last opponent's progress.
 */
using System;
using Match3;
using Match3.Common;

namespace Game.Battle
{
  public abstract class GameOnline : Session
  {
    public event Action<bool> OnWaitingServer = delegate { };

    public static Local.PlayerProgress LastEnemy { get; internal set; }

    public GameOnline(bool useBot) : base(useBot) { }

    protected void WaitServer(bool wait)
    {
      Debug.LogWarning("TODO : return wait for server if needed");
    }

  }
}
