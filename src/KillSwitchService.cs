/// <summary>
/// Reports feature flags as boolean tunables and answers false for every feature until tunables
/// data is known to be online. Initialize must be called once. If data is already online, the
/// service becomes ready at once. Otherwise it subscribes to OnAllClientsHaveOnlineData, and on the
/// first such event it unsubscribes and marks itself ready. The single instance is created when the
/// class is first used.
/// </summary>
public class KillSwitchService
{
    private bool isInitialized = false;

    public bool IsInitiatilized
    {
        get { return isInitialized; }
    }

    public KillSwitchService()
    {
    }

    static KillSwitchService instance = new KillSwitchService();

    public static KillSwitchService Instance
    {
        get { return instance; }
    }

    public void Initialize()
    {
        if (!ServerSideTunablesManager.Instance.HasOnlineData())
        {
            ServerSideTunablesManager.Instance.OnAllClientsHaveOnlineData += onSSTDataLoaded;
        }
        else
        {
            isInitialized = true;
        }
    }

    public bool IsFeatureEnabled(string feature)
    {
        if (!isInitialized)
        {
            return false; //Not loaded yet, return false.
        }

        return ServerSideTunablesManager.Instance.GetBoolProperty(feature, false);
    }

    private void onSSTDataLoaded(bool firstTime)
    {
        // This method is called since OnAllClientsHaveOnlineData is multicast chained.
        // We only needed to attach it during initialization to be sure we had SST data to 
        // initialise with. We no longer need it.
        ServerSideTunablesManager.Instance.OnAllClientsHaveOnlineData -= onSSTDataLoaded;

        isInitialized = true;
    }
}
