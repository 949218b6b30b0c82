#region Using Declarations
using Bejeweled;
using UnityEngine;
using UnityEngine.UI;
#endregion
//Abstract promotion button base class
public abstract class PromotionButton <T> : MonoBehaviour where T : Promotion, new()
{
    #region Script references
    [SerializeField]
    protected Image icon; // the icon we will be setting to display the promotion
    [SerializeField]
    protected Button button; // the button that when clicked shows the interstitial
    [SerializeField]
    protected string placementName; // the placement name / zone of the promotion
    [SerializeField]
    protected GameObject interstitialPrefab; // the prefab for the interstitial
    #endregion
    
    #region Private Variables
    protected bool hasPromotion = false;
    protected T promotion = new T(); // promotion data
    #endregion
     
    #region Unity Editor
    
    private void Awake()
    {
        DoAwakeLogic();
    }
    protected virtual void DoAwakeLogic()
    {
        // initialize the promotion when this object is awoken
        promotion.Initialize(this, PromotionReady);
    }

    //LoadPromtionData only needs to be called once per launch, onEnable is called when the home menu is opened
    private void OnEnable()
    {
        DoOnEnableLogic();
    }
    protected virtual void DoOnEnableLogic()
    {
        // after the promotion has been initialized, we will load the promotions data
        if (!hasPromotion)
        {
            // after the data has been received, our PromotionReady callback will be called with the data for the offers
            promotion.LoadPromotionData(placementName);

            // hasPromotion will not become true after this call. it will only be set to true when there is a promo to show
            ShowVisualElements(false);
        }
    }
    private void OnDisable()
    {
        DoOnDisableLogic();
    }
    protected virtual void DoOnDisableLogic()
    {
    }
    
    private void OnDestroy()
    {
        DoOnDestroyLogic();
    }
    protected virtual void DoOnDestroyLogic()
    {
        promotion.Destroy();
    }
    
    private void OnApplicationPause(bool isPaused)
    {
        DoOnApplicationPauseLogic(isPaused);
    }
    protected virtual void DoOnApplicationPauseLogic(bool isPaused)
    {

    }

    #endregion

    #region PromotionButton logic


    // Callback for when the promotion button has been loaded
    protected virtual void PromotionReady(bool isReady, Texture2D texture) {
        if (isReady)
        {
            if (texture != null && icon != null)
            {
                RectTransform rt = icon.rectTransform;
                // The icon is sized to the texture's pixel size.
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, texture.width);
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, texture.height);
                // The pivot is normalized, so the centre is half the width and half the height.
                icon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            promotion.ReportEventToMetrics("ButtonLoaded");
        }
        
        ShowVisualElements(isReady);
        
        // Set after the visuals are updated. HandleClick does nothing until this becomes true.
        hasPromotion = isReady;
    }

    public virtual void HandleClick()
    {
        if (hasPromotion)
        {
            ShowInterstitial();
        }
    }
    
    protected virtual void ShowVisualElements(bool shouldShow)
    {
        button.gameObject.SetActive(shouldShow);
    }

    #endregion

    protected virtual void ShowInterstitial()
    {
        Hud.Instance.ShowInterstitial(promotion, interstitialPrefab);
    }
}
