#region Using Declarations
using Bejeweled;
using UnityEngine;
using UnityEngine.UI;
#endregion

public class PromotionInterstitial : Dialog {
    [SerializeField] private Image ad;

    private Promotion promotion;

    // setup the interstitial
    // we will set the interstitial texture and resizie it
    public void Setup(Promotion promotion)
    {
        this.promotion = promotion;

        // figure out dimensions so we don't distort the image
        var parentRect = (RectTransform)transform;
        var parentWidth = parentRect.rect.width;
        var parentHeight = parentRect.rect.height;


        // get the width and height to figure out how to display interstitial    
        var width = this.promotion.InterstitialTexture.width;
        var height = this.promotion.InterstitialTexture.height;
        var newWidth = parentWidth;
        var newHeight = parentHeight;

        // Fits the texture inside the parent while keeping its aspect. A 2000x1000 texture in an
        // 800x800 parent becomes 800x400.
        if (width / parentWidth > height / parentHeight)
        {
            newHeight = this.promotion.InterstitialTexture.height * (parentWidth / this.promotion.InterstitialTexture.width);
        }
        else
        { // youll have to cut horizontally
            newWidth = this.promotion.InterstitialTexture.width * (parentHeight / this.promotion.InterstitialTexture.height);
        }

        RectTransform rt = ad.rectTransform;
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newHeight);
        

        ad.sprite = Sprite.Create(this.promotion.InterstitialTexture, new Rect(0, 0, this.promotion.InterstitialTexture.width, this.promotion.InterstitialTexture.height), new Vector2(0.5f, 0.5f));

    }
	
	public void HandleClick() {
        Destroy(gameObject);
        // Destroy is deferred to the end of the frame, so the promotion callback still runs.
        promotion.HandleInterstitialClickThrough();
	}

    public void HandleClose()
    {
        Destroy(gameObject);
        promotion.HandleInterstitialClosed();
    }

    //Handle destroying the dynamically created sprite
    public void OnDestroy() {
        if (ad.sprite != null) {
            Destroy(ad.sprite);
        }
    }
}
