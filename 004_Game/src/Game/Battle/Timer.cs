/*
 * Counts turn time in a coroutine on the global Coroutiner. Start and Reset read the duration from
 * GameTimerSettings. Pauses are added up in seconds and used up before time moves on. While the
 * timer runs, each instant ability that is used stretches the pause to the length of its
 * animation. Tick reports the elapsed time and the fraction of the duration on each step. The
 * callback runs once, when the time reaches the duration.
 */
using System;
using System.Collections;
using Game.Common;
using Game.Settings;
using Match3;
using Match3.Field;
using Match3.Game.Utils;

namespace Game.Battle
{
  using Coroutiner = Match3.Game.Utils.Coroutiner;

  public sealed class Timer
  {
    public event Action<float, float> Tick = delegate { };

    private float time, pauseTime;
    private IEnumerator timer;
    private Action onTimeIsOver;

    /// <summary>
    /// This default is only used until Start sets the duration from settings.
    /// </summary>
    private float duration = 15f;

    // Time in seconds
    public float Time { get => time; set => time = value; }
    public float Duration => duration;
    /// <summary>
    /// For example, 7.5 s of a 15 s duration gives 0.5.
    /// </summary>
    public float NormalizedTime => duration > 0f ? time / duration : 0f;
    public bool TimeIsOver => time >= duration;
    public bool Paused => pauseTime > 0f;

    public void Start(Action onTimeIsOver)
    {
      time = 0f;
      duration = SingletonBehaviour<GameTimerSettings>.Instance.Duration;
      StartTimer(this.onTimeIsOver = onTimeIsOver);
    }

    public void Resume() => pauseTime = 0f;

    // Return true if give bonus time
    public bool Reset()
    {
      time = 0f;
      if (SingletonBehaviour<GameTimerSettings>.Instance.GiveBonusTime)
      {
        duration = SingletonBehaviour<GameTimerSettings>.Instance.BonusDuration;
        StartTimer(onTimeIsOver);
        return true;
      }
      else
        StopTimer();
      return false;
    }

    public void Pause(float seconds) => pauseTime += seconds;

    public void Stop() => StopTimer();

    void StartTimer(Action onTimeIsOver)
    {
      // Stopping first aborts any running coroutine and unsubscribes the handler, so a restart
      // never adds a second subscription.
      StopTimer();
      Coroutiner.Global.Start(timer = TimerUpdate(onTimeIsOver));
      OnActivateInstantAbilityMechanics.OnActivate += OnActivateInstantAbilityMechanics_OnActivate;
    }

    void OnActivateInstantAbilityMechanics_OnActivate(AbilityMechanics mechanics)
    {
      // This extends the pause so that it lasts at least the animation. For example, a 2 s
      // animation with 0.5 s of pause left adds 1.5 s.
      var pause = mechanics.Ability.AnimationDuration - pauseTime;
      if (pause > 0f) Pause(pause);
    }

    void StopTimer()
    {
      if (timer != null)
      {
        Coroutiner.Global.Abort(timer);
        timer = null;
      }
      pauseTime = 0f;
      OnActivateInstantAbilityMechanics.OnActivate -= OnActivateInstantAbilityMechanics_OnActivate;
    }

    IEnumerator TimerUpdate(Action onTimeIsOver)
    {
      while (time < duration)
      {
        while (pauseTime > 0f) { pauseTime -= Match3.Time.deltaTime; if (pauseTime < 0f) pauseTime = 0f; yield return time; }
        Tick(Time, NormalizedTime); yield return time;
        // Time does not move during the local player's turn in an offline session. In all other
        // cases it moves on by the frame's delta time.
        if (!(SingletonBehaviour<Session>.Instance is GameOffline) ||
            SingletonBehaviour<Session>.Instance.WhoseTurn != Session.PlayerType.Local)
          time += Match3.Time.deltaTime;
      }
      if (onTimeIsOver != null)
      {
        onTimeIsOver();
        // The field is cleared after the callback runs.
        this.onTimeIsOver = null;
      }
    }
  }
}
