/*
 * Shows full-screen interstitial ads drawn with Unity's immediate-mode GUI and routes ad clicks to
 * an app store view or a URL. CreateAd builds a DraperUnityInterstitial, starts its image download
 * as a coroutine on this component and preloads a store product when the payload names one. OnGUI
 * then draws the ad while it is showing. A click goes through providerHandleActionDelegate, which
 * tries the store view first and then calls HandleAction. CurrentAd starts as the shared EmptyAd,
 * so the IsLoaded and IsShowing checks need no null test.
 */
using System;
using System.Collections;
using UnityEngine;
using LanroNix.Utilities;

namespace LanroNix.DraperClient
{
	public class DraperNativeAdProvider : MonoBehaviour, IAdProvider		
	{
		public delegate void HandleActionDelegate(Hashtable payload, bool actionNeedsHandling);
		public delegate void ProviderHandleActionDelegate(Hashtable payload, bool actionNeedsHandling, IAppStoreView appStoreView);

		private readonly string AD_TYPE = "draper";

		public string AdType { get { return AD_TYPE; } }
		/// <summary>
		/// This is settable so a caller can replace the default behaviour of opening a URL; the
		/// provider delegate ends by calling it on both of its paths.
		/// </summary>
		public HandleActionDelegate HandleAction { get; set; }

		public ProviderHandleActionDelegate ProviderActionDelegate { get { return providerHandleActionDelegate; } }

		public Color BackgroundColor = Color.white;
		public Texture2D CloseButtonTexture;
		private DraperUnityInterstitial CurrentAd;

		private ProviderHandleActionDelegate providerHandleActionDelegate;

		public DraperNativeAdProvider()
		{
			CurrentAd = DraperUnityInterstitial.EmptyAd;

			// When the ad asks for handling and the payload has a store item id, a successful
			// ShowProduct clears the flag, so HandleAction opens no URL. Without the id, the flag
			// passes through unchanged.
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
			// A loaded previous ad is released here, as its own Close or OnDestroy would release it.
			if (CurrentAd.IsLoaded)
			{
				CurrentAd.Release();
			}
			CurrentAd = new DraperUnityInterstitial(providerHandleActionDelegate, BackgroundColor, CloseButtonTexture, new AppStoreView());
			StartCoroutine(CurrentAd.LoadCoroutine(Payload, CreateAdCallback));

			if (Payload.ContainsKey("app_store_view_item_id"))
			{
				CurrentAd.AppStoreView.LoadProduct(Payload["app_store_view_item_id"] as string);
			}
		}

		void OnGUI ()
		{
			if (CurrentAd.IsShowing)
			{
				CurrentAd.Render();
			}
		}

		void OnDestroy()
		{
			if (CurrentAd.IsLoaded)
			{
				CurrentAd.Release();
			}
		}		

		private class DraperUnityInterstitial : IAd
		{
			Hashtable payload;
			private bool wasClicked;
			private ShowCompletedDelegate showCompletedCallback;
			private ProviderHandleActionDelegate handleActionCallback;
			private Color backgroundColor;
			private Texture2D backgroundTexture;
			public IAppStoreView AppStoreView { get; set; }

			private AdImage adImage;
			private Texture2D closeButtonTexture;
			private Texture2D adButtonTexture;
			private Texture2D adButtonBackgroundTexture;

			public bool IsLoaded {get;protected set;}
			public bool IsShowing {get;protected set;}
			public bool HasReward {get{return false;}}			

			public DraperUnityInterstitial(ProviderHandleActionDelegate handleAction, Color backgroundColor, Texture2D closeButtonTexture, IAppStoreView appStoreView)
			{	
				this.backgroundColor = backgroundColor;
				this.handleActionCallback = handleAction;
				this.closeButtonTexture = closeButtonTexture;

				adImage = new AdImage();

				AppStoreView = appStoreView;
			}

			/// <summary>
			/// A placeholder with an empty action delegate and no store view. It is never loaded,
			/// so CreateAd and OnDestroy skip releasing it.
			/// </summary>
			public static readonly DraperUnityInterstitial EmptyAd = new DraperUnityInterstitial(
				delegate(Hashtable payload, bool actionNeedsHandling, IAppStoreView appStoreView) {}, 
				Color.clear,
				null,
				null
			);						

			private void Awake()
			{
				adButtonBackgroundTexture = new Texture2D(1,1);
				adButtonBackgroundTexture.SetPixel(1, 1, Color.clear);
				adButtonBackgroundTexture.Apply();
			}

			/// <summary>
			/// createAdCallback is invoked on every path, and IsLoaded tells the caller whether the
			/// ad can be shown.
			/// </summary>
			public IEnumerator LoadCoroutine(Hashtable Payload, Action<IAd> createAdCallback)
			{
				if (null != Payload && Payload.ContainsKey("asset"))
				{
					payload = Payload;

					// Waits for the download. The textures are built only afterwards, so IsLoaded
					// never becomes true before the image exists, nor when the download failed.
					yield return adImage.Load(Payload["asset"] as string);				
					if (adImage.IsLoaded())
					{
						CreateUITextures();
						IsLoaded = true;
					}
				}
				else
				{
					IsLoaded = false;
				}
				createAdCallback(this);
			}

			protected void CreateUITextures()
			{
				backgroundTexture = new Texture2D(1,1);
				backgroundTexture.SetPixel(1,1, backgroundColor);
				backgroundTexture.Apply();							

				adButtonTexture = new Texture2D(1,1);
				adButtonTexture.SetPixel(1,1, Color.clear);
				adButtonTexture.Apply();
			}

			public void Release()
			{
				IsLoaded = false;
				Destroy(backgroundTexture);
				Destroy(adImage.GetTexture());
				Destroy(adButtonBackgroundTexture);
				Destroy(adButtonTexture);
			}			


			public void Show(ShowCompletedDelegate ShowCompleted)
			{
				showCompletedCallback = ShowCompleted;
				IsShowing = true;
			}

			/// <summary>
			/// The completion callback runs before Release, so it gets the click result while the
			/// textures still exist. Release then clears IsLoaded, so the provider does not release
			/// the ad again.
			/// </summary>
			public void Close()
			{
				IsShowing = false;
				showCompletedCallback(wasClicked);			
				Release();
			}

			public void Render()
			{
				// A lower GUI depth draws on top of OnGUI content from scripts that use a higher
				// depth.
				GUI.depth = -10;
				
				DrawBackground();

				var container = new Rect(0, 0, Screen.width, Screen.height);
				DrawAdImage(container, adImage.GetTexture());

				var evt = Event.current;
				// The close button is tested first. Escape also closes, and both paths report
				// wasClicked as it stands.
				if (CloseButton(container))
				{				
					Close();
				}
				else if (evt.isKey && evt.keyCode == KeyCode.Escape)
				{
					Close();		
				}

				// The ad button covers the whole screen rectangle, over the image and its
				// background.
				if (AdButton(container))
				{
					wasClicked = true;	
					handleActionCallback(payload, true, AppStoreView);
					Close();
				}
			}

			protected void DrawBackground()
			{
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), backgroundTexture);
			}

			/// <summary>
			/// Scales the texture to the container width, shrinks it to fit the height if needed
			/// while keeping its aspect, and centres it. For example, a 500x1000 image on an
			/// 800x600 screen becomes 800x1600, then 300x600, drawn at x 250, y 0.
			/// </summary>
			protected void DrawAdImage(Rect container, Texture2D adTexture) 
			{
				var imageContainer = new Rect(0, 0, adTexture.width, adTexture.height);
				if (imageContainer.width != container.width)
				{
					imageContainer.height *= (container.width / imageContainer.width);
					imageContainer.width = container.width;
				}

				if (imageContainer.height > container.height)
				{
					imageContainer.width *= (container.height / imageContainer.height);
					imageContainer.height = container.height;
				}

				imageContainer.x = container.x + ((container.width / 2) - (imageContainer.width / 2));
				imageContainer.y = container.y + ((container.height / 2) - (imageContainer.height / 2));

				GUI.DrawTexture(imageContainer, adTexture);
			}

			protected bool CloseButton(Rect container)
			{
				// The button side is 5% of the screen diagonal plus 5 pixels. An 800x600 screen
				// has a diagonal of 1000, which gives a 55-pixel button at x 745, y 0.
				float size = Mathf.Sqrt(Mathf.Pow(container.width, 2) + Mathf.Pow(container.height, 2));
				int padding = 5;
					
				var buttonContainer = new Rect(0, 0, (size * 0.05f) + padding, (size * 0.05f) + padding);
				buttonContainer.x = container.x + container.width - buttonContainer.width;
				buttonContainer.y = container.y;

				return GUI.Button(buttonContainer, closeButtonTexture, GUIStyle.none);				
			}

			protected bool AdButton(Rect container)
			{					
				return GUI.Button(container, adButtonBackgroundTexture, GUIStyle.none);
			}
		} 
	}	
}
