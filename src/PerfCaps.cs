/// <summary>
/// The device's performance class, as HardwareDevice.PerfCaps reports it.
/// </summary>
public enum PerfCaps
{
    Low,
    Medium,
    High
}
