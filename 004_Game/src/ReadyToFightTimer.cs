using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Запускает таймер после старта PvP боя
/// </summary>
[RequireComponent(typeof(Text))]
public sealed class ReadyToFightTimer : MonoBehaviour
{
    private Text text;
    private DateTime endTime;

    /// <summary>
    /// Вызывается за 2 секунды до конца таймера
    /// </summary>
    public static event EventHandler OnTimerEnd;

    private const double SECONDS_BEFORE_TIMER_END = 2d;

    private bool timerEndInvoked;

    /// <summary>
    /// Стартует таймер
    /// </summary>
    /// <param name="seconds">Количество секунд, которое должно отображать таймер после старта</param>
    public void StartTimer(float seconds)
    {
        endTime = DateTime.UtcNow + TimeSpan.FromSeconds(Mathf.RoundToInt(seconds) + 1f);
        timerEndInvoked = false;
        enabled = true;
    }

    private void Awake()
    {
        text = GetComponent<Text>();
        enabled = false;
    }

    private void Update()
    {
        TimeSpan fromTime = endTime - DateTime.UtcNow;
        if (fromTime.TotalSeconds < 0d)
        {
            text.text = "00:00";
            enabled = false;
            return;
        }

        text.text = string.Format("{0:D2}:{1:D2}", fromTime.Minutes, fromTime.Seconds);

        if (!timerEndInvoked && OnTimerEnd != null && fromTime.TotalSeconds <= SECONDS_BEFORE_TIMER_END)
        {
            timerEndInvoked = true;
            OnTimerEnd(this, EventArgs.Empty);
        }
    }
}
