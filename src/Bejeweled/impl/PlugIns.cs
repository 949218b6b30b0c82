using UnityEngine;

namespace Bejeweled.impl
{
    /// <summary>
    /// The app's bridge to the device: network state, device model, settings and stored values.
    /// </summary>
    public class PlugIns
    {
        private static readonly PlugIns instance = new PlugIns();

        public static PlugIns Instance
        {
            get { return instance; }
        }

        public bool IsNetworkReachable()
        {
            return NimbleBridge_Network.GetComponent().GetNetworkStatus() == NimbleBridge_Network.NimbleBridge_Network_Status.STATUS_OK;
        }

        public bool IsDeviceiPhoneX()
        {
            return false;
        }

        public void OpenSettingsApp()
        {
            Debug.Log("PlugIns: open the device settings");
        }

        public void SaveValueToRegistry(string key, string value, bool saveNow)
        {
            PlayerPrefs.SetString(key, value);
            if (saveNow)
            {
                PlayerPrefs.Save();
            }
        }

        /// <summary>The id of this install, the same one the save ID is generated from.</summary>
        public string GetVendorID()
        {
            return UnityPlatform.StaticUnityPlatform.Get().GetGeneratedGUID();
        }
    }
}
