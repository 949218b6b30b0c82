/// <summary>The device's own check for a connection, apart from the service SDK's.</summary>
public static class NetworkConnectionTester
{
    public static bool IsConnectedToInternet()
    {
        return Bejeweled.impl.PlugIns.Instance.IsNetworkReachable();
    }
}
