/// <summary>A plain connectivity check, apart from the age service's request.</summary>
public static class NetworkConnectionTester
{
    public static bool IsConnectedToInternet()
    {
        return Bejeweled.impl.PlugIns.Instance.IsNetworkReachable();
    }
}
