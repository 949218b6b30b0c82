namespace LanroNix.Utilities
{
    /// <summary>
    /// A deadline that a pending request polls once per frame.
    /// </summary>
    public interface ITimer
    {
        bool TimeoutExceeded();
    }
}
