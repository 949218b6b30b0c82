/*
 * Shows the time left on a countdown provider in a text field. The app heartbeat refreshes it once
 * per second, and it also refreshes once as soon as the component is enabled. With at least one
 * whole day left, unless the provider asks for hours, it shows a localized days-left string.
 * Otherwise it shows hours:minutes:seconds.
 */
using Bejeweled.Common;
using LanroNix.EditorExtensions;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Bejeweled.UI
{
    public class TimerDisplay : MonoBehaviour
    {
        private const string DaysLeftReplaceKey = "{DAYS}";

        private const string DaysLeftLocId = "TimeFormat_Days_Left";
        private const string DaysLeftPluralLocId = "TimeFormat_Days_Left_Plural";

        [SerializeField] private TextMeshProUGUI timerText = default;
        /// <summary>
        /// Must hold an object implementing ICountdownProvider, because CountdownTimer casts it to
        /// that interface on every refresh.
        /// </summary>
        [SerializeField, InterfaceEditor(typeof(ICountdownProvider))] private UnityEngine.Object timerSource = default;

        private ICountdownProvider CountdownTimer => (ICountdownProvider)timerSource;

        private void OnEnable()
        {
            App.Instance.Heartbeat.OnHeartbeatPerSecond += OnHeartbeatUpdate;
            // Called at once so the text is correct before the first heartbeat tick arrives.
            OnHeartbeatUpdate();
        }
        private void OnDisable()
        {
            App.Instance.Heartbeat.OnHeartbeatPerSecond -= OnHeartbeatUpdate;
        }

        private void OnHeartbeatUpdate()
        {
            TimeSpan timeLeft = CountdownTimer.GetTimeRemaining();

            if (timeLeft.Days >= 1 && !CountdownTimer.ShouldOverrideDisplayToUseHours())
            {
                // Example: 1 day 5 hours uses the singular id, while 3 days uses the plural id
                // with {DAYS} replaced by "3".
                string locId = timeLeft.Days > 1 ? DaysLeftPluralLocId : DaysLeftLocId;
                Dictionary<string, string> replacements = new Dictionary<string, string>()
                {
                    { DaysLeftReplaceKey, timeLeft.Days.ToString() }
                };
                App.Localizer.UpdateTextWithLocalizedString(timerText, locId, replacements);
            }                
            else
            {
                // A countdown that has passed its end shows 00:00:00 instead of negative values.
                if (timeLeft.TotalSeconds < 0)
                {
                    timeLeft = TimeSpan.Zero;
                }

                // Total hours are cast to int rather than taken from the hour field, so 1 day 2
                // hours 5 seconds shows as 26:00:05.
                string timeString = String.Format("{0:00}:{1:00}:{2:00}", (int)timeLeft.TotalHours, timeLeft.Minutes, timeLeft.Seconds);
                App.Localizer.UpdateTextWithString(timerText, timeString);
            }
        }
    }
}
