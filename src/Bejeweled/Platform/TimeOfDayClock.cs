using System;

namespace Bejeweled.Platform
{
    public class TimeOfDayClock
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>The current time, in UTC.</summary>
        public DateTime CurrentTime
        {
            get { return DateTime.UtcNow; }
        }

        /// <summary>Whole seconds since 1970 (UTC) of the given time.</summary>
        public static long ToUnixTime(DateTime time)
        {
            return (long)(time.ToUniversalTime() - UnixEpoch).TotalSeconds;
        }

        /// <summary>The local time of the given seconds since 1970 (UTC).</summary>
        public static DateTime FromUnixTime(long seconds)
        {
            return UnixEpoch.AddSeconds(seconds).ToLocalTime();
        }
    }
}
