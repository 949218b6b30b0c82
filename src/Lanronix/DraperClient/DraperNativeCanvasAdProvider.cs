/*
 * Shows interstitial ads built from a UI prefab instead of IMGUI. Clicks are routed the same way
 * as in the IMGUI provider: the store view is tried first, then HandleAction opens the payload's
 * action URL. CreateAd instantiates AdPrefab under this object, releases any previous ad and
 * starts the new ad's download as a coroutine on this component.
 */
using System;
using System.Collections;
using UnityEngine;
using LanroNix.Utilities;

namespace LanroNix.DraperClient
{
	public class DraperNativeCanvasAdProvider : MonoBehaviour, IAdProvider
	{
		public delegate void HandleActionDelegate(Hashtable payload, bool actionNeedsHandling);
		public delegate void ProviderHandleActionDelegate(Hashtable payload, bool actionNeedsHandling, IAppStoreView appStoreView);

		private const string AD_TYPE = "draper";

		public string AdType { get { return AD_TYPE; } }		
		public HandleActionDelegate HandleAction { get; set; }

		public ProviderHandleActionDelegate ProviderActionDelegate { get { return providerHandleActionDelegate; } }

		public Sprite CloseButton;
		public Color BackgroundColor = Color.black;
		public GameObject AdPrefab;

		private DraperUnityCanvasInterstitial CurrentAd;

		private ProviderHandleActionDelegate providerHandleActionDelegate;

		public DraperNativeCanvasAdProvider()
		{
			providerHandleActionDelegate = delegate (Hashtable payload, bool actionNeedsHandling, IAppStoreView appStoreView)
			{
				if (actionNeedsHandling)
				{
					if (payload.ContainsKey("app_store_view_item_id"))
					{
						actionNeedsHandling = !appStoreView.ShowProduct();
					}
					HandleAction(payload, actionNeedsHandling);
				}
				else
				{
					HandleAction(payload, false);
				}
			};

			HandleAction = delegate (Hashtable payload, bool actionNeedsHandling)			
			{
				if (actionNeedsHandling)
				{
					UnityPlatform.StaticUnityPlatform.Get().OpenURL(payload["action"] as string, false); 
				}
			};
		}
			

		public void CreateAd(Hashtable Payload, Action<IAd> CreateAdCallback)
		{
			// AdPrefab must carry a DraperUnityCanvasInterstitial component. Passing false to
			// SetParent keeps the prefab's local layout under this transform.
			var adObject = Instantiate(AdPrefab);
			adObject.gameObject.transform.SetParent(transform, false);

			if (null != CurrentAd)
			{
				// Release destroys the previous ad's GameObject along with its texture, so old ad
				// objects do not pile up under the provider.
				CurrentAd.Release();
			}

			CurrentAd = adObject.GetComponent<DraperUnityCanvasInterstitial>();

			CurrentAd.Init(providerHandleActionDelegate, BackgroundColor, CloseButton, new AppStoreView());
			StartCoroutine(CurrentAd.LoadCoroutine(Payload, CreateAdCallback));						

			if (Payload.ContainsKey("app_store_view_item_id"))
			{
				// Loading of the store product starts alongside the image download.
				CurrentAd.AppStoreView.LoadProduct(Payload["app_store_view_item_id"] as string);
			}
		}

		void OnDestroy()
		{
			if (null != CurrentAd)
			{
				CurrentAd.Release();
			}
		}	
	}
}
