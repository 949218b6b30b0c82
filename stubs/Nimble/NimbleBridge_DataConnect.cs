// Stand-in for the native service SDK's age service: on the next frame it confirms the age the player entered, or
// fails when the network bridge reports no connection.
using System;
using UnityEngine;

public class NimbleBridge_DataConnect
{
    private static readonly NimbleBridge_DataConnect _instance = new NimbleBridge_DataConnect();

    public static NimbleBridge_DataConnect GetComponent()
    {
        return _instance;
    }

    /// <summary>Calls onDone once, with (true, age) or (false, 0).</summary>
    public void RefreshAge(int enteredAge, Action<bool, int> onDone)
    {
        EngineLoop.AddTween(dt =>
        {
            bool connected = NimbleBridge_Network.GetComponent().GetNetworkStatus() == NimbleBridge_Network.NimbleBridge_Network_Status.STATUS_OK;
            onDone(connected, connected ? enteredAge : 0);
            return false;
        });
    }
}
