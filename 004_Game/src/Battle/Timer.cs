/*
 * A turn countdown run as a coroutine. Start and Reset restart it with a duration from
 * GameTimerSettings, and the coroutine calls the stored callback once time reaches the duration.
 * Pauses hold a remaining amount that is used up before time advances again. While the timer runs,
 * each instant ability activation stretches the pause to that ability's animation duration.
 */
using System.Collections;

using Base;

using Match3.Game.Utils;

namespace Battle
{
    public sealed class Timer
    {
        private float time;
        private float pauseTime;
        /// <summary>
        /// Default used until Start loads the configured duration.
        /// </summary>
        private float duration = 15.0f;
        private IEnumerator timer;
        private System.Action onTimeIsOver;

        public Timer() { }

        public float Time
        {
            get { return time; }
            set { time = value; }
        }
        public float Duration { get { return duration; } }
        public float NormalizedTime { get { return duration > 0.0f ? time / duration : 0.0f; } }
        public bool TimeIsOver { get { return time >= duration; } }
        public bool Paused { get { return pauseTime > 0.0f; } }

        public void Start(System.Action onTimeIsOver)
        {
            this.time = 0.0f;
            duration = GameTimerSettings.Instance.Duration;
            StartTimer(this.onTimeIsOver = onTimeIsOver);
        }

        public void Resume()    
        {
            pauseTime = 0.0f;
        }

        /// <summary>
        /// Returns true when bonus time is granted and the timer restarts with the bonus duration.
        /// Otherwise the timer stops, with time already back at 0. Once the callback has fired the
        /// stored callback is null, so a later restart runs without one.
        /// </summary>
        public bool Reset()
        {
            this.time = 0.0f;
            if (GameTimerSettings.Instance.GiveBonusTime)
            {
                duration = GameTimerSettings.Instance.BonusDuration;
                StartTimer(onTimeIsOver);
                return true;
            }
            else
            {
                StopTimer();
                return false;
            }
        }

        /// <summary>
        /// Pauses add up: calling Pause(1) twice leaves 2 of pause.
        /// </summary>
        public void Pause(float seconds)
        {
            pauseTime += seconds;
        }

        public void Stop()
        {
            StopTimer();
        }

        #region Private

        /// <summary>
        /// Stopping first also unsubscribes the activation handler, so subscribing again does not
        /// stack handlers across restarts.
        /// </summary>
        private void StartTimer(System.Action onTimeIsOver)
        {
            StopTimer();
            Coroutiner.Global.Start(timer = TimerUpdate(onTimeIsOver));
            OnActivateInstantAbilityMechanics.OnActivate += OnActivateInstantAbilityMechanics_OnActivate;
        }

        /// <summary>
        /// Raises the remaining pause to the animation duration rather than adding the full
        /// duration. With 0.5 left and a duration of 2 the pause becomes 2; a longer pause is kept.
        /// </summary>
        private void OnActivateInstantAbilityMechanics_OnActivate(AbilityMechanics obj)
        {
            float delta = obj.Ability.AnimationDuration - pauseTime;
            if (delta > 0.0f)
                Pause(delta);
        }

        private void StopTimer()
        {
            if (timer != null)
            {
                Coroutiner.Global.Abort(timer);
                timer = null;
            }
            pauseTime = 0.0f;

            OnActivateInstantAbilityMechanics.OnActivate -= OnActivateInstantAbilityMechanics_OnActivate;
        }

        private System.Collections.IEnumerator TimerUpdate(System.Action onTimeIsOver)
        {
            while (time < duration)
            {
                // Pause time drains by the frame delta and stops at 0, while time itself stays
                // unchanged.
                while (pauseTime > 0.0f)
                {
                    pauseTime -= Match3.Time.deltaTime;
                    if (pauseTime < 0.0f)
                        pauseTime = 0.0f;

                    yield return time;
                }

                yield return time;

                // In an offline game the clock stands still during the local player's turn.
                // Online, or on the other side's turn, it advances by the frame delta.
                if (!(Game.Instance is GameOffline) || Game.Instance.WhoseTurn != Game.PlayerType.Local)
                    time += Match3.Time.deltaTime;
            }

            if (onTimeIsOver != null)
            {
                onTimeIsOver();
                this.onTimeIsOver = null;
            }
        }

        #endregion
    }
}
