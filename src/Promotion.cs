using System;
using System.Collections;
using LanroNix.DraperClient;
using LanroNix.Utilities;
using UnityEngine;

/// <summary>
/// The promotion of one placement from the ad server: a button image ("button_asset") and an
/// interstitial ad ("asset", "action", track URLs). The owner's callback gets the button texture
/// once both images are in, or false when there is no promotion.
/// </summary>
public class Promotion
{
    private MonoBehaviour owner;
    private Action<bool, Texture2D> onReady;
    private string placementName;
    private AdImage buttonImage;
    private DraperNativeUnityAd interstitial;

    public Texture2D InterstitialTexture
    {
        get { return interstitial.GetTexture(); }
    }

    public void Initialize(MonoBehaviour owner, Action<bool, Texture2D> onReady)
    {
        this.owner = owner;
        this.onReady = onReady;
    }

    public void LoadPromotionData(string placementName)
    {
        this.placementName = placementName;
        string json = Draper.DraperServer.Fetch(placementName);
        var payload = JSON.JsonDecode(json) as Hashtable;
        if (null == payload)
        {
            Ready(false, null);
            return;
        }

        interstitial = new DraperNativeUnityAd(DraperUnityHttpStringPoster.GetInstance(), json,
            payload["view_track_url"] as string, payload["click_track_url"] as string, new AppStoreView(),
            AdvertisingSupport.FormatInstallTrackUrl(payload["install_track_url"] as string));
        buttonImage = new AdImage();
        owner.StartCoroutine(Load(payload["button_asset"] as string));
    }

    private IEnumerator Load(string buttonAsset)
    {
        yield return buttonImage.Load(buttonAsset);
        yield return interstitial.LoadCoroutine(delegate(DraperNativeUnityAd ad) { });
        bool ready = buttonImage.IsLoaded() && interstitial.IsLoaded;
        Ready(ready, ready ? buttonImage.GetTexture() : null);
    }

    private void Ready(bool isReady, Texture2D texture)
    {
        if (null != onReady)
        {
            onReady(isReady, texture);
        }
    }

    public void ReportEventToMetrics(string eventName)
    {
        CopernicusObject.instance.ReportUIBehavior(SourceNames.Map, "Promotion", placementName, eventName);
    }

    /// <summary>Tracks the click and opens the promotion in the store view, else its "action" URL.</summary>
    public void HandleInterstitialClickThrough()
    {
        ReportEventToMetrics("InterstitialClicked");
        if (interstitial.HandleAction())
        {
            UnityPlatform.StaticUnityPlatform.Get().OpenURL(interstitial.GetHashtablePayload()["action"] as string);
        }
    }

    public void HandleInterstitialClosed()
    {
        ReportEventToMetrics("InterstitialClosed");
    }

    /// <summary>Drops the callback and destroys the downloaded textures.</summary>
    public void Destroy()
    {
        onReady = null;
        if (null != buttonImage && buttonImage.IsLoaded())
        {
            UnityEngine.Object.Destroy(buttonImage.GetTexture());
        }
        if (null != interstitial && interstitial.IsLoaded)
        {
            interstitial.Release();
        }
    }
}
