namespace LanroNix.Audio
{
    /// <summary>
    /// The sound engine's game parameters (real-time parameter controls); none is set yet.
    /// </summary>
    public enum AudioRTPC
    {
    }
}
