namespace Bejeweled.Platform
{
    public class HardwareDevice
    {
        /// <summary>
        /// The device's performance class: 0 low, 1 medium, 2 high. The host is a desktop
        /// machine, so high.
        /// </summary>
        public int PerfCaps
        {
            get { return 2; }
        }
    }
}
