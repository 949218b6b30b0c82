using System;
using Bejeweled;
using TMPro;
using UnityEngine;

/// <summary>
/// Counts down to the next day and, once the day has changed, raises OnTimerComplete (a change
/// while the timer was hidden is noticed when it shows again).
/// </summary>
public class DailyTimer : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI timerText;

    private DateTime day;

    public static event Action OnTimerComplete;

    static DailyTimer()
    {
        EngineLoop.Resetting += () => OnTimerComplete = null;
    }

    void Awake()
    {
        day = DateTime.Now.Date;
    }

    void OnEnable()
    {
        App.Instance.Heartbeat.OnHeartbeatPerSecond += Tick;
        Tick();
    }

    void OnDisable()
    {
        App.Instance.Heartbeat.OnHeartbeatPerSecond -= Tick;
    }

    private void Tick()
    {
        DateTime now = DateTime.Now;
        if (now.Date != day)
        {
            day = now.Date;
            if (OnTimerComplete != null)
            {
                OnTimerComplete();
            }
        }
        TimeSpan left = day.AddDays(1) - now;
        App.Localizer.UpdateTextWithString(timerText, string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds));
    }
}
