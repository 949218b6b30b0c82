using System;
using UnityEngine;

namespace Bejeweled.impl
{
    /// <summary>
    /// Active during a window whose start and end times (UTC) are read from two tunables; without
    /// them it is never active.
    /// </summary>
    [Serializable]
    public class SSTTimerActivationCriterion
    {
        [SerializeField] private string startTimeTunable;
        [SerializeField] private string endTimeTunable;

        private bool initialized;
        private DateTime start;
        private DateTime end;

        public void Init()
        {
            start = ServerSideTunablesManager.Instance.GetDateTimeProperty(startTimeTunable, DateTime.MaxValue);
            end = ServerSideTunablesManager.Instance.GetDateTimeProperty(endTimeTunable, DateTime.MinValue);
            initialized = true;
        }

        public bool IsActive()
        {
            DateTime now = DateTime.UtcNow;
            return Start() <= now && now < end;
        }

        public TimeSpan GetTimeRemaining()
        {
            Start();
            return end - DateTime.UtcNow;
        }

        /// <summary>
        /// The window's start, read first if Init has not run (a page may be filled before it
        /// was ever enabled).
        /// </summary>
        private DateTime Start()
        {
            if (!initialized)
            {
                Init();
            }
            return start;
        }
    }
}
