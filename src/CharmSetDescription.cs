using UnityEngine;
using Bejeweled;
using Bejeweled.Platform;

/// <summary>
/// The set a charm belongs to. A time-locked set can be used only from its start time until its
/// end time (seconds since 1970, UTC).
/// </summary>
public class CharmSetDescription : ScriptableObject
{
    public bool timeLocked;
    public long startTime;
    public long endTime;

    public bool IsCurrentlyAvailable()
    {
        if (!timeLocked)
        {
            return true;
        }
        long now = TimeOfDayClock.ToUnixTime(App.Platform.TimeOfDayClock.CurrentTime);
        return now >= startTime && now < endTime;
    }
}
