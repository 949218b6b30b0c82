/*
 * Drives one interstitial built from the UI prefab. Init sets the background colour, close sprite
 * and store view; LoadCoroutine downloads the image into a RawImage; Show activates the object;
 * HandleClicked or Close ends it. Close reports the click result and then destroys the whole
 * GameObject, so an instance cannot be reused after closing.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LanroNix.Utilities;


namespace LanroNix.DraperClient
{
	public class DraperUnityCanvasInterstitial : MonoBehaviour,  IAd
	{
		public Image background;
		public Image closeButton;
		public RawImage adRawImage;
		public RectTransform adRectTransform;

		Hashtable payload;
		private bool wasClicked;
		private ShowCompletedDelegate showCompletedCallback;
		private DraperNativeCanvasAdProvider.ProviderHandleActionDelegate handleActionCallback;
		public IAppStoreView AppStoreView { get; set; }

		private AdImage adImage;
		public bool IsLoaded {get;protected set;}
		public bool IsShowing {get;protected set;}
		public bool HasReward {get{return false;}}			

		public DraperUnityCanvasInterstitial() {}

		public void Init(DraperNativeCanvasAdProvider.ProviderHandleActionDelegate handleAction, Color backgroundColor, Sprite closeButtonSprite, IAppStoreView appStoreView)
		{			
			background.color = backgroundColor;
			this.handleActionCallback = handleAction;
			this.closeButton.sprite = closeButtonSprite;
			this.adImage = new AdImage();
			AppStoreView = appStoreView;
		}

		public IEnumerator LoadCoroutine(Hashtable payload, Action<IAd> createAdCallback)
		{
			if (null != payload && payload.ContainsKey("asset"))
			{
				this.payload = payload;

				// IsLoaded is set once the request completes; adImage.IsLoaded() is not consulted
				// here.
				yield return adImage.Load(payload["asset"] as string);	

				Texture2D adTexture = adImage.GetTexture();
				AspectRatioFitter aspectRatioFitter = adRectTransform.GetComponent<AspectRatioFitter>();
				if (null != aspectRatioFitter)
				{
					// Sets the fitter to the image's width over height, so 1000x500 gives 2 and
					// the layout keeps the image's proportions.
					aspectRatioFitter.aspectRatio = (float)adTexture.width / (float)adTexture.height;	
				}							

				adRawImage.texture = adTexture;

				IsLoaded = true;
			}
			else
			{
				IsLoaded = false;
			}

			createAdCallback(this);
		}				

		public void Release()
		{
			IsLoaded = false;
			Destroy(adImage.GetTexture());
			Destroy(gameObject);
		}							

		public void Show(ShowCompletedDelegate showCompleted)
		{
			this.showCompletedCallback = showCompleted;
			IsShowing = true;
			gameObject.SetActive(true);
		}

		public void Close()
		{			
			gameObject.SetActive(false);
			IsShowing = false;
			showCompletedCallback(wasClicked);			
			Release();
		}

		/// <summary>
		/// wasClicked is set before Close, so the completion callback reports a click.
		/// </summary>
		public void HandleClicked()
		{
			wasClicked = true;
			handleActionCallback(payload, true, AppStoreView);					
			Close();
		}		
	}
}
