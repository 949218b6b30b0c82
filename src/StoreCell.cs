/*
 * Displays one store offer and runs its purchase. Create instantiates a template, binds the offer
 * and sets the upsell look, icon, title, price and coin. A buy click sends a metrics event and
 * checks the network unless the fake purchase loop is on. It then freezes the currency widget,
 * opens an in-progress dialog and hands the purchase to the profile with three outcome callbacks.
 * Each outcome first calls the matching public delegate, then opens a confirmation dialog. That
 * dialog's result closes the in-progress dialog, unless the result is Retry, and is passed on to
 * OnConfirmation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Bejeweled;
using Bejeweled.MTX;
using Bejeweled.Events;
using TMPro;

public class StoreCell : MonoBehaviour
{
    /// <summary>
    /// Set only by Create; HandleBuyButtonClicked reads it without a null check, so a cell must be
    /// made through Create before its buy button is used.
    /// </summary>
    protected IOffer offer = null;

    public Image ItemIcon;
    public GameObject NormalBackground;
    public GameObject PromotionBackground;
    public TextMeshProUGUI ItemTitle;
    public TextMeshProUGUI ItemPrice;
    public TextMeshProUGUI ItemSlashedPrice;
    public GameObject InProgressPrefab;
    /// <summary>
    /// Filled in by Create and sent as Source on every purchase metrics event from this cell.
    /// </summary>
    [NonSerialized]
    public string sourceForMetrics;

    public Image UpsellBadge;
    public TextMeshProUGUI UpsellText;
    public List<UpsellConfiguration> UpsellConfigurations;

    /// <summary>
    /// Inspector entry that ConfigureForUpsellType matches by upsellType; only the first entry with
    /// a given type is ever used.
    /// </summary>
    [Serializable]
    public class UpsellConfiguration
    {
        public StoreItem.UpsellType upsellType;
        public Sprite upsellBadgeSprite;
        public string upsellTextID;
        public GameObject upsellBackground;
    }

    // Confirmation
    public GameObject ConfirmationDialogPrefab;

    public Button BuyButton;
    public GameObject Coin;

    // Callbacks
    public OnOfferDelegate OnSuccess;
    public OnMTXErrorDelegate OnCancelled;
    public OnOfferDelegate OnDeferred;
    public StoreConfirmationDialog.OnDialogResultDelegate OnConfirmation;

    // Runtime
    protected GameObject InProgressDialog;

    // Optional property. When set, it is used as subtype2 for metrics instead of "Coins".
    public string SubtypeOverride { get; set; }

    void Start()
    {
        InProgressDialog = null;
    }

    /// <summary>
    /// For None, the normal background is shown and the badge, text and promotion background are
    /// hidden. For any other type, the normal background is hidden and the first matching entry
    /// decides the badge, the text and which extra background is switched on. If no entry matches,
    /// those objects keep whatever state the prefab gave them.
    /// </summary>
    private void ConfigureForUpsellType(StoreItem.UpsellType upsellType)
    {
        if (upsellType == StoreItem.UpsellType.None) //Normal item
        {
            NormalBackground.SetActive(true);
            PromotionBackground.SetActive(false);
            UpsellBadge.gameObject.SetActive(false);
            UpsellText.gameObject.SetActive(false);
        }
        else //Upsell item
        {
            NormalBackground.SetActive(false);

            int numUpsellConfigurations = UpsellConfigurations.Count;
            for (int i = 0; i < numUpsellConfigurations; i++)
            {
                if (UpsellConfigurations[i].upsellType == upsellType)
                {
                    UpsellBadge.sprite = UpsellConfigurations[i].upsellBadgeSprite;
                    // The badge is hidden when the matching entry has no sprite.
                    UpsellBadge.gameObject.SetActive(UpsellBadge.sprite != null);

                    // An empty text ID hides the label instead of looking up a string.
                    if (!string.IsNullOrEmpty(UpsellConfigurations[i].upsellTextID))
                    {
                        UpsellText.text = App.Localizer.GetLocalizedString(UpsellConfigurations[i].upsellTextID);
                        UpsellText.gameObject.SetActive(true);
                    }
                    else
                    {
                        UpsellText.gameObject.SetActive(false);
                    }

                    UpsellConfigurations[i].upsellBackground.SetActive(true);

                    // Returning on the first match leaves later entries of the same type unused.
                    return;
                }
            }
        }
    }

    /// <summary>
    /// A Retry result leaves the in-progress dialog open. Any other result destroys it and clears
    /// the field, so a later result doesn't destroy it again.
    /// </summary>
    private void OnDialogResultDelegate(StoreConfirmationDialog.Result result)
    {
        if (result != StoreConfirmationDialog.Result.Retry && InProgressDialog != null)
        {
            GameObject.Destroy(InProgressDialog);
            InProgressDialog = null;
        }
        if (OnConfirmation != null)
        {
            OnConfirmation(result);
        }
    }

    /// <summary>
    /// The OnSuccess subscriber runs before the in-progress dialog goes away and the Success dialog
    /// opens. That dialog gets no purchase callbacks, so it cannot start another purchase.
    /// </summary>
    private void OnOfferSuccessful(IOffer offer)
    {
        if (OnSuccess != null)
        {
            OnSuccess(offer);
        }
        // We have received the requested item
        GameObject.Destroy(InProgressDialog);
        InProgressDialog = null;
        StoreConfirmationDialog.Create(this.ConfirmationDialogPrefab, StoreConfirmationDialog.Type.Success,
                new StoreConfirmationDialog.OnDialogResultDelegate(OnDialogResultDelegate), offer, null, null, null);
        // Only purchases priced in Gold send a VirtualCurrencySpent event.
        if (offer.Currency() == Currencies.Gold)
        {
            App.Instance.EventManager.SendEvent<VirtualCurrencySpent>(new VirtualCurrencySpent { Offer = offer, SubType = "Store" });
        }
    }

    /// <summary>
    /// OnCancelled gets the raw code. The code then picks the dialog type: 20001 and 666 share one
    /// type, and any unlisted code keeps FailedWithGeneralError. For example, code 20003 gives
    /// FailedWithUserCancellation.
    /// </summary>
    private void OnOfferFailed(IOffer offer, int code)
    {
        if (OnCancelled != null)
        {
            OnCancelled(offer, code);
        }
        StoreConfirmationDialog.Type type = StoreConfirmationDialog.Type.FailedWithGeneralError;
        switch (code)
        {
            case 20001: // intentional fall-through
            case 666:
                type = StoreConfirmationDialog.Type.FailedWithAlreadyClaimed;
                break;
            case 20003:
                type = StoreConfirmationDialog.Type.FailedWithUserCancellation;
                break;
            case 100:
                type = StoreConfirmationDialog.Type.FailedWithInternalError;
                break;
            case 20000:
                type = StoreConfirmationDialog.Type.FailedWithNoGoogleAccount;
                break;
            case 0:
                type = StoreConfirmationDialog.Type.FailedWithInsufficientCoins;
                break;
        }

        // Null or empty SubtypeOverride falls back to "Coins", as in HandleBuyButtonClicked.
        string subtype2 = string.IsNullOrEmpty(SubtypeOverride) ? "Coins" : SubtypeOverride;

        App.Instance.EventManager.SendEvent<UIBehavior>(new UIBehavior
        {
            Source = this.sourceForMetrics,
            Subtype = "Store",
            Subtype2 = subtype2,
            EventType = "Failed Purchase " + offer.Name() + " / " + offer.CostString()
        });

        // Update currency widget and re-enable updates
        if (CurrencyWidget.LastInstance != null)
        {
            // Undoes the DisableUpdates(true) made when the purchase started.
            CurrencyWidget.LastInstance.DisableUpdates(false);
        }

        // The failure dialog gets this cell's own three handlers, so any purchase it starts
        // reports back through the same paths.
        StoreConfirmationDialog.Create(this.ConfirmationDialogPrefab, type,
                new StoreConfirmationDialog.OnDialogResultDelegate(OnDialogResultDelegate), offer, this.OnOfferSuccessful, this.OnOfferFailed, this.OnOfferDeferred);
    }

    /// <summary>
    /// No offer is passed to the deferred dialog. The in-progress dialog stays until that dialog
    /// returns a non-Retry result to OnDialogResultDelegate.
    /// </summary>
    private void OnOfferDeferred(IOffer offer)
    {
        if (OnDeferred != null)
        {
            OnDeferred(offer);
        }

        // Update currency widget and re-enable updates
        if (CurrencyWidget.LastInstance != null)
        {
            CurrencyWidget.LastInstance.DisableUpdates(false);
        }

        StoreConfirmationDialog.Create(this.ConfirmationDialogPrefab, StoreConfirmationDialog.Type.PurchaseDeferred,
                new StoreConfirmationDialog.OnDialogResultDelegate(OnDialogResultDelegate), null, null, null, null);
    }

    /// <summary>
    /// Virtual so that chest cells can replace the whole buy flow.
    /// </summary>
    public virtual void HandleBuyButtonClicked()
    {
        string subtype2 = string.IsNullOrEmpty(SubtypeOverride) ? "Coins" : SubtypeOverride;

        App.Instance.EventManager.SendEvent<Bejeweled.Events.UIBehavior>(new Bejeweled.Events.UIBehavior
        {
            Source = this.sourceForMetrics,
            Subtype = "Store",
            Subtype2 = subtype2,
            EventType = "Purchase " + offer.Name() + " / " + offer.CostString()
        });

        // With the fake purchase loop on, both reachability checks are skipped. A failed check
        // opens a dialog without a result delegate, so OnConfirmation is not called and no
        // in-progress dialog is created.
        if (!MTXDecider.GetInstance().IsFakePurchaseLoopEnabled())
        {
            if (!App.Instance.PlugIns.IsNetworkReachable())
            {
                StoreConfirmationDialog.Create(this.ConfirmationDialogPrefab, StoreConfirmationDialog.Type.FailedWithNoNetwork, null, null, null, null, null);
                return;
            }
            else if (NimbleBridge_Network.GetComponent().GetNetworkStatus() != NimbleBridge_Network.NimbleBridge_Network_Status.STATUS_OK)
            {
                StoreConfirmationDialog.Create(this.ConfirmationDialogPrefab, StoreConfirmationDialog.Type.FailedWithNoSynergyService, null, null, null, null, null);
                return;
            }
        }

        // Updates stay off until a failure or deferral path turns them back on.
        if (CurrencyWidget.LastInstance != null)
        {
            CurrencyWidget.LastInstance.DisableUpdates(true);
        }

        // Kept so the outcome handlers and OnDialogResultDelegate can destroy it.
        InProgressDialog = DialogManager.Instance.ShowDialog(this.InProgressPrefab, null);

        App.LocalPlayer.Profile.PurchaseOffer(offer, this.OnOfferSuccessful, this.OnOfferFailed, this.OnOfferDeferred);
    }

    /// <summary>
    /// Returns the instance even when the template has no StoreCell; then nothing is bound. With
    /// nameIsQuantity, the title is the formatted quantity of the first inventory item, so the
    /// offer needs at least one; otherwise the title is the offer name.
    /// </summary>
    public static GameObject Create(GameObject template, StoreItem item, bool nameIsQuantity, StoreConfirmationDialog.OnDialogResultDelegate onConfirmation = null, string sourceForMetrics = "")
    {
        GameObject model = GameObject.Instantiate(template);

        if (model != null)
        {
            StoreCell component = model.GetComponent<StoreCell>();
            if (component != null)
            {
                OfferDescription offer = item.offer;
                component.offer = offer;

                component.ConfigureForUpsellType(item.upsellType);

                component.ItemIcon.sprite = offer.SupplementalSprite;
                component.ItemTitle.text = nameIsQuantity ? App.Localizer.FormatNumber(offer.InventoryItems[0].Quantity) : offer.Name();
                component.ItemPrice.text = offer.CostString();

                component.OnConfirmation = onConfirmation;
                component.sourceForMetrics = sourceForMetrics;
                if (component.Coin != null)
                {
                    // The coin image shows only for Gold-priced offers.
                    component.Coin.SetActive(component.offer.Currency() == Currencies.Gold);
                }
            }
        }
        return model;
    }
}
