namespace Bejeweled.Platform
{
    /// <summary>The device the app runs on and its clock (App.Platform).</summary>
    public class GamePlatform
    {
        private readonly HardwareDevice hardwareDevice = new HardwareDevice();
        private readonly TimeOfDayClock timeOfDayClock = new TimeOfDayClock();

        public HardwareDevice HardwareDevice
        {
            get { return hardwareDevice; }
        }

        public TimeOfDayClock TimeOfDayClock
        {
            get { return timeOfDayClock; }
        }
    }
}
