/*
 * Holds a JSON payload string for an ad whose image the caller draws. It loads the image and an
 * optional store product, and it tracks click and install when the action is taken.
 */
using System;
using System.Collections;
using UnityEngine;
using LanroNix.Utilities;

namespace LanroNix.DraperClient
{
	public class DraperNativeUnityAd : TrackAd
	{		
		AdImage adImage;
		string payload;

		IAppStoreView appStoreView;

		bool isLoaded;

		public DraperNativeUnityAd(IHttp Http, string Payload, string viewTrackUrl, string clickTrackUrl, IAppStoreView appStoreView, string installTrackUrl)
		{
			this.clickTrackUrl = clickTrackUrl;
			this.viewTrackUrl = viewTrackUrl;
			this.http = Http;
			this.adImage = new AdImage();
			this.payload = Payload;
			this.appStoreView = appStoreView;
			this.installTrackUrl = installTrackUrl;
		}

		/// <summary>
		/// Returns true when the store view could not show the product, which means the caller
		/// still has to handle the action itself.
		/// </summary>
		public bool HandleAction()
		{
			TrackClick();            
			TrackInstall();          
			return !appStoreView.ShowProduct();
		}

		public string GetPayload()
		{
			return payload;
		}

		public Hashtable GetHashtablePayload()
		{
			return JSON.JsonDecode(payload) as Hashtable;
		}

		public void Release()
		{			
			UnityEngine.Object.Destroy(adImage.GetTexture());
		}

		public Texture2D GetTexture()
		{

			return adImage.GetTexture();
		}

		public IEnumerator LoadCoroutine(Action<DraperNativeUnityAd> loadCallback)
		{
			// Searches the raw JSON text for the key, then decodes the payload again for each
			// value it reads.
			if (payload.Contains("app_store_view_item_id"))
			{
				appStoreView.LoadProduct(GetHashtablePayload()["app_store_view_item_id"] as string);
			}

			yield return adImage.Load(GetHashtablePayload()["asset"] as string);
			isLoaded = adImage.IsLoaded();
			loadCallback(this);
		}	

		public override bool IsLoaded
		{
			get { return isLoaded; }
		}
	}
}
