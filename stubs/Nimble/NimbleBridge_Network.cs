// Stand-in for the native service SDK's network-status bridge: STATUS_OK unless the host sets
// another status.
using UnityEngine;

public class NimbleBridge_Network
{
    public enum NimbleBridge_Network_Status
    {
        STATUS_UNKNOWN,
        STATUS_NONE,
        STATUS_DEAD,
        STATUS_OK
    }

    private static readonly NimbleBridge_Network _instance = new NimbleBridge_Network();

    private NimbleBridge_Network_Status _status = NimbleBridge_Network_Status.STATUS_OK;

    static NimbleBridge_Network()
    {
        EngineLoop.Resetting += () => _instance._status = NimbleBridge_Network_Status.STATUS_OK;
    }

    public static NimbleBridge_Network GetComponent()
    {
        return _instance;
    }

    public NimbleBridge_Network_Status GetNetworkStatus()
    {
        return _status;
    }

    /// <summary>
    /// For the host: the status the bridge reports from now on.
    /// </summary>
    public void SetNetworkStatus(NimbleBridge_Network_Status status)
    {
        _status = status;
    }
}
