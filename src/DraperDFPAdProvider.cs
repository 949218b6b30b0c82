/*
 * Wraps Google Mobile Ads interstitials as an ad provider. Initialize starts the SDK and then
 * signals the caller. CreateAd builds and loads an interstitial, then hands back a wrapper whose
 * IsLoaded flag records whether loading succeeded. The wrapper shows the ad and reports completion
 * when it closes.
 */
using System.Collections;
using UnityEngine;
using GoogleMobileAds;
using GoogleMobileAds.Api;
using LanroNix.DraperClient;
using System;

public class DraperDFPAdProvider : MonoBehaviour, IInitialize, IAdProvider
{
    private readonly string AD_TYPE = "google_dfp";

    public string AdType
    {
        get {
            return AD_TYPE;
        }
    }

	public DraperDFPAdProvider()
    {

    }
		
	public void CreateAd(Hashtable Payload, Action<IAd> CreateAdCallback)
	{
		//Payload["ad_unit_id"] is a string with the GDFP-generated adUnitId.
		InterstitialAd ad = new InterstitialAd(Payload["ad_unit_id"] as string);
		// Both load outcomes reach CreateAdCallback, so callers can tell them apart only by
		// IsLoaded.
		ad.OnAdLoaded += delegate(object sender, EventArgs e) {
            var unityAd = new DFPUnityAd(ad);
            unityAd.IsLoaded = true;
			CreateAdCallback(unityAd);
		};
		ad.OnAdFailedToLoad += delegate(object sender, AdFailedToLoadEventArgs e) {
            var unityAd = new DFPUnityAd(ad);
            unityAd.IsLoaded = false;
			CreateAdCallback(unityAd);
		};

        AdRequest.Builder adRequestBuilder = new AdRequest.Builder();
        // Requests for users who are not age compliant are tagged child-directed. Compliant users
        // get them explicitly untagged.
        if (AgeCompliance.GetInstance().IsAgeCompliant())
        {
            adRequestBuilder.TagForChildDirectedTreatment(false);
        }
        else
        {
            adRequestBuilder.TagForChildDirectedTreatment(true);
        }

        AdRequest adRequest = adRequestBuilder.Build();

        //Load ad request
		ad.LoadAd(adRequest);
	}
	
	private class DFPUnityAd : IAd
	{
		public DFPUnityAd(InterstitialAd ad)
		{
			Ad = ad;
		}
		public void Show(ShowCompletedDelegate ShowCompleted)
		{
			// The close handler is attached before Show, so the close is always reported to
			// ShowCompleted, with false.
			Ad.OnAdClosed += delegate(object sender, EventArgs e) {
				ShowCompleted(false);
			};
			
			Ad.Show();
		}

		public bool IsLoaded { get; set; }
				
		public bool HasReward { get { return false; } }

		public Texture2D GetTexture()
		{
			return null;
		}
		private InterstitialAd Ad;
	}
	
	public void Initialize(Action onInitialized)
	{
		string APP_ID = "ca-app-pub-0000000000000000~0000000000";
		MobileAds.Initialize(APP_ID);

		InitMillennialMediaSDK();

		// onInitialized is optional, and a null callback is skipped.
		if(onInitialized!=null)
		    onInitialized();
	}
			
	static void InitMillennialMediaSDK()
	{
	}
}
