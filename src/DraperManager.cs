using System.Collections;
using System.Collections.Generic;
using LanroNix.DraperClient;
using LanroNix.Utilities;
using UnityEngine;

/// <summary>
/// Shows the ad server's ad for a placement through the provider of its "type", found among the
/// components of this object. A payload with a "claim_token" is shown as a rewarded ad.
/// </summary>
public class DraperManager : MonoBehaviour
{
    public static DraperManager instance;

    private readonly Dictionary<string, IAdProvider> providers = new Dictionary<string, IAdProvider>();

    void Awake()
    {
        instance = this;
        foreach (IAdProvider provider in GetComponents<IAdProvider>())
        {
            providers[provider.AdType] = provider;
            var initialize = provider as IInitialize;
            if (null != initialize)
            {
                initialize.Initialize(null);
            }
        }
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Asks the server for the placement and shows the ad once it has loaded; without an ad,
    /// a provider for it or a load, nothing is shown and onCompleted is not called. The server
    /// answers by placement alone: context and userInitiated only describe the request.
    /// </summary>
    public void ShowPlacement(string placementName, string context, ShowCompletedDelegate onCompleted, bool userInitiated)
    {
        var payload = JSON.JsonDecode(Draper.DraperServer.Fetch(placementName)) as Hashtable;
        IAdProvider provider;
        if (null == payload || !providers.TryGetValue(payload["type"] as string ?? string.Empty, out provider))
        {
            return;
        }

        provider.CreateAd(payload, delegate(IAd ad)
        {
            if (!ad.IsLoaded)
            {
                return;
            }
            if (payload.ContainsKey("claim_token"))
            {
                ad = new AdWithReward(ad, DraperUnityHttpStringPoster.GetInstance(),
                    payload["view_track_url"] as string, payload["click_track_url"] as string,
                    AdvertisingSupport.FormatInstallTrackUrl(payload["install_track_url"] as string), payload, null);
            }
            ad.Show(delegate(bool wasClicked)
            {
                if (null != onCompleted)
                {
                    onCompleted(wasClicked);
                }
            });
        });
    }
}
