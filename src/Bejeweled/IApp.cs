/*
 * Lists the app-wide services (events, heartbeat, player, localizer and plug-ins) and whether
 * start-up has finished.
 */
namespace Bejeweled
{
    public interface IApp
    {
        bool IsInitialized { get; }
        Bejeweled.Events.EventManager EventManager { get; }
        Heartbeat Heartbeat { get; }
        ILocalPlayer LocalPlayer { get; }
        Bejeweled.Platform.ILocalizer Localizer { get; }
        Bejeweled.impl.PlugIns PlugIns { get; }
    }
}
