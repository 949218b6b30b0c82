/*
 * Drives the dialog shown when a level is lost, offering a five-move and a ten-move purchase.
 * CreatePointOfLossDialog instantiates the prefab and hands it the LossDescription, which Start
 * uses to fill the offer texts and to choose between the butterfly-escape layout and the generic
 * one. A purchase click starts a profile purchase. On acceptance the ExtraMoves stock goes into
 * the level's move limit, a butterfly loss also fires the butterfly magnet, and the dialog closes.
 * Closing reports the outcome through OnDialogClosed and destroys the object, unless a
 * progression-resetting campaign first needs its confirmation view.
 */
#region Using Declarations
using System.Collections.Generic;
using Bejeweled;
using Bejeweled.Content;
using Bejeweled.Events;
using Bejeweled.Helpers;
using Bejeweled.Meta;
using Bejeweled.View;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
#endregion

// Dialog that controls the Point of loss game, handles the dialog button logic
public class PointOfLossDialog : MonoBehaviour {
    #region Editor Variables

    public Button purchaseButton;
    public TextMeshProUGUI lossReasonText;
    public TextMeshProUGUI purchaseFiveMovesButtonText;
    public TextMeshProUGUI costFiveMovesText;
    public TextMeshProUGUI purchaseTenMovesButtonText;
    public TextMeshProUGUI costTenMovesText;

    [SerializeField]
    private GameObject buttonWithHeart;

    [SerializeField]
    private GameObject buttonNoHeart;

    [SerializeField]
    private GameObject lossTitleText;

    [SerializeField]
    private GameObject butterflyLossTitleText;

    [SerializeField]
    //Butterflies graphic that shows up when you lose a level via no more butterflies
    private GameObject butterFliesEscapedGraphic;

    [SerializeField]
    private GameObject objectiveWidget;

    [SerializeField]
    private string butterflyPoLOfferLocKey;

    [SerializeField]
    private GameObject butterflyLossOfferIcon;

    [SerializeField]
    private GameObject eventLossAreYouSureInset;

    [SerializeField]
    private GameObject eventLossAreYouSureTitle;

    /// <summary>
    /// Receives true when the dialog closes after an accepted offer and false when it is dismissed;
    /// it is not raised when a level unload destroys the dialog.
    /// </summary>
    public System.Action<bool> OnDialogClosed;
    #endregion

    #region Private
    /// <summary>
    /// Assigned only by CreatePointOfLossDialog; Start and the click handlers dereference it, so
    /// the dialog has to be created through that factory.
    /// </summary>
    private LossDescription lossDescription;
    /// <summary>
    /// Set once a purchase request is sent, so further clicks on either offer button send no second
    /// request; only Start clears it.
    /// </summary>
    private bool blockFutureClicks;
    #endregion

    #region Editor Calls

    /// <summary>
    /// Unity runs Start after the factory has assigned lossDescription, so the offers can be read
    /// here. UpdateOfferData runs before the labels are filled, so they show the tuned cost and
    /// count.
    /// </summary>
    private void Start() {
        OfferDescription fiveMovesOffer = lossDescription.PointOfLossFiveMovesOffer;
        UpdateOfferData(fiveMovesOffer);
        purchaseFiveMovesButtonText.text = fiveMovesOffer.Description();
        costFiveMovesText.text = fiveMovesOffer.CostString();

        OfferDescription tenMovesOffer = lossDescription.PointOfLossTenMovesOffer;
        UpdateOfferData(tenMovesOffer);
        purchaseTenMovesButtonText.text = tenMovesOffer.Description();
        costTenMovesText.text = tenMovesOffer.CostString();

        blockFutureClicks = false;

        // With infinite lives active, the heart-free button variant is shown in place of the heart
        // one.
        if (App.Instance.LocalPlayer.Metagame.IsInfiniteLivesActiveThisGame()) {
            //if we have infinite lives, show player the infinite lives graphic
            buttonWithHeart.SetActive(false);
            buttonNoHeart.SetActive(true);
        }

        // Butterfly losses take their reason text from the serialized key instead of the loss
        // description's own string.
        if (lossDescription.FriendlyName == LossDescriptions.ButterfliesEscaped.FriendlyName) {
            App.Localizer.UpdateTextWithLocalizedString(lossReasonText, butterflyPoLOfferLocKey);
        } else {
            App.Localizer.UpdateTextWithLocalizedString(lossReasonText, lossDescription.GetUserFacingLossStringID());
        }

        // The butterfly graphic and title show only for a butterfly loss; the generic title and
        // the objective widget show for every other loss.
        butterFliesEscapedGraphic.SetActive(lossDescription.FriendlyName == LossDescriptions.ButterfliesEscaped.FriendlyName);
        butterflyLossTitleText.SetActive(lossDescription.FriendlyName == LossDescriptions.ButterfliesEscaped.FriendlyName);
        lossTitleText.SetActive(lossDescription.FriendlyName != LossDescriptions.ButterfliesEscaped.FriendlyName);
        objectiveWidget.gameObject.SetActive(lossDescription.FriendlyName != LossDescriptions.ButterfliesEscaped.FriendlyName);
        // The are-you-sure parts are optional; when both are assigned they start hidden, and
        // CloseDialog reveals them later.
        if (eventLossAreYouSureInset != null && eventLossAreYouSureTitle != null) {
            eventLossAreYouSureTitle.SetActive(false);
            eventLossAreYouSureInset.SetActive(false);
        }
        
        // A level unload destroys the dialog; the matching unregister happens in OnDestroy.
        App.Instance.EventManager.RegisterListenerForEvent<LevelUnloaded>(OnLevelUnloaded);
        // Both offers are reported as opened together, matching the paired close reports in
        // OnCloseClick.
        CopernicusObject.instance.ReportUIBehavior("Map", "Point of Loss Dialog", "Plus_5_Moves", "Open");
        CopernicusObject.instance.ReportUIBehavior("Map", "Point of Loss Dialog", "Plus_10_Moves", "Open");
    }

    private void OnLevelUnloaded(LevelUnloaded obj) {
        Destroy(gameObject);
    }

    /// <summary>
    /// Rewrites the offer in place for out-of-moves losses, passing the offer's own figures as the
    /// tunables' default values. Example: a cost of 900 for 5 moves gives 180 per move by integer
    /// division; if the tunables return 200 and 5, the cost becomes 1000 and the quantity stays 5.
    /// A null offer or any other loss type leaves the offer unchanged.
    /// </summary>
    private void UpdateOfferData(OfferDescription offer) {
        if(offer == null) {
            return;
        }
        if (lossDescription.FriendlyName == LossDescriptions.OutOfMoves.FriendlyName) {
            int extraMoveTotalCost = offer._Cost;
            int extraMoveCount = offer.InventoryItems[0].Quantity;
            int extraMoveCost = extraMoveTotalCost / extraMoveCount;
            int costPerExtraMove = ServerSideTunablesManager.Instance.GetIntProperty("costPerExtraMove", extraMoveCost);
            int numberOfExtraMoves = ServerSideTunablesManager.Instance.GetIntProperty("numberOfExtraMoves", extraMoveCount);
            offer._Cost = (costPerExtraMove * numberOfExtraMoves);
            offer.InventoryItems[0].Quantity = numberOfExtraMoves;
        }
        return;
    }

    /// <summary>
    /// Unregisters so the event manager keeps no reference to the destroyed dialog.
    /// </summary>
    private void OnDestroy() {
        App.Instance.EventManager.UnregisterListenerForEvent<LevelUnloaded>(OnLevelUnloaded);
    }

    //------------------------------------------------
    //---- Close (no) Button logic
    //------------------------------------------------

    // Members of the close X button
    public void OnCloseClick() {
        CopernicusObject.instance.ReportUIBehavior("Map", "Point of Loss Dialog", "Plus_5_Moves", "Close");
        CopernicusObject.instance.ReportUIBehavior("Map", "Point of Loss Dialog", "Plus_10_Moves", "Close");
        // Passing false sends the close through the confirmation step in CloseDialog when the
        // campaign resets progression on loss.
        CloseDialog(false);
    }

    //------------------------------------------------
    //---- Purchase offer fill (yes) button / IAP logic
    //------------------------------------------------
    
    public void OnPurchaseClick() {
        CopernicusObject.instance.ReportUIBehavior("Map", "Point of Loss Dialog", "Plus_5_Moves", "PlayOn");
        // When the player cannot buy the offer, the coin store opens instead, whatever the value
        // of blockFutureClicks.
        if (App.LocalPlayer.Profile.CanPurchaseOffer(lossDescription.PointOfLossFiveMovesOffer)) {
            if (!blockFutureClicks) {
                // The callbacks run later, and only acceptance closes the dialog.
                App.LocalPlayer.Profile.PurchaseOffer(lossDescription.PointOfLossFiveMovesOffer, OnOfferAccepted, OnOfferRejected, OnOfferDeferred);
                blockFutureClicks = true;
            }
        } else {
            Hud.Instance.ShowCoinStore("Point Of Loss", true);
        }
    }

    /// <summary>
    /// Same flow as OnPurchaseClick, applied to the ten-move offer.
    /// </summary>
    public void OnPurchaseClickTenMoves() {
        CopernicusObject.instance.ReportUIBehavior("Map", "Point of Loss Dialog", "Plus_10_Moves", "PlayOn");
        if (App.LocalPlayer.Profile.CanPurchaseOffer(lossDescription.PointOfLossTenMovesOffer)) {
            if (!blockFutureClicks) {
                App.LocalPlayer.Profile.PurchaseOffer(lossDescription.PointOfLossTenMovesOffer, OnOfferAccepted, OnOfferRejected, OnOfferDeferred);
                blockFutureClicks = true;
            }
        } else {
            Hud.Instance.ShowCoinStore("Point Of Loss", true);
        }
    }

    //Offer accepted
    private void OnOfferAccepted(IOffer offer) {
        // Moves the whole ExtraMoves stock into the level, not just the amount bought. For
        // example, buying 5 with none already held adds 5 moves and then spends 5, leaving zero.
        // Other loss types skip both the move transfer and the spend event.
        if (lossDescription.FriendlyName == LossDescriptions.OutOfMoves.FriendlyName || lossDescription.FriendlyName == LossDescriptions.ButterfliesEscaped.FriendlyName) {
            IPlayerInventory inventory = App.LocalPlayer.Profile.GetInventory();
            int moves = inventory.QuantityInInventory(InventoryItems.ExtraMoves);
            AddMoves(moves);
            inventory.SpendInventory(InventoryItems.ExtraMoves, moves, null);

            App.Instance.EventManager.SendEvent(new VirtualCurrencySpent() { Offer = offer, SubType = "POL_" + lossDescription.name }); //fire event that we spent something
        }
        //see if we need to select a boost
        if (lossDescription.FriendlyName == LossDescriptions.ButterfliesEscaped.FriendlyName) {
            // The boost may already have been used, so its effect is run directly on the board.
            ForceInvokeBoost(Boosts.ButterflyMagnet);
        }
        //Play AKA sound that resumes gameplay
        if (App.SceneNavigator.CurrentLevel.levelType == LevelType.DailyChallenge) {
            App.SoundManager.PlaySoundEvent(AudioEventList.PLAY_POL_EXTRAMOVES_GAMEPLAYRESUMED_DAILYCHALLENGE);
        } else {
            App.SoundManager.PlaySoundEvent(AudioEventList.PLAY_POL_EXTRAMOVES_GAMEPLAYRESUMED);
        }

        // Passing true skips the confirmation view and closes immediately.
        CloseDialog(true);
    }

    //The method to add moves back to the level
    private void AddMoves(int numberOfMoves) {
        //Find the move goal to add moves
        LevelDescription desc = App.SceneNavigator.CurrentLevel;//get current level description
        // Only the first limit whose variable is Move receives the moves; a level with no move
        // limit gets nothing.
        List<LimitItem> limits = desc.Limits;//Get all the limit items
        //Cycle through the limits to find the one for move number, then add the extra moves
        foreach (LimitItem item in limits) {
            if (item.Limit.Variable == LimitVariable.Move) {//if it is the move limit
                item.Limit.AddToLimit(numberOfMoves);//Add moves to the limit
                break;
            }
        }
    }

    //In many cases the powerup will already be used, so we need to manually run the function to start it up
    private void ForceInvokeBoost(BoostDescription boost, ViewCell[] cells = null) {
        // cells is passed through unchanged, and the effect is invoked only when CanAct allows it.
        if (boost.Effect().CanAct(ViewBoard.Instance, cells)) {
            boost.Effect().InvokeActive(ViewBoard.Instance, cells);
        }
    }

    //Offer rejected
    private void OnOfferRejected(IOffer offer, int errorCode) {

    }

    //Offer deferred
    private void OnOfferDeferred(IOffer offer) {

    }

    //Close the dialog
    private void CloseDialog(bool offerAccepted) {
        // In a progression-resetting campaign, the first dismissal swaps the loss visuals for the
        // are-you-sure view instead of closing. Once that title is active, the next dismissal
        // falls through to the close branch. Without the optional title the dialog closes at once.
        if (!offerAccepted && App.LocalPlayer.Metagame.ActiveCampaign.ResetProgressionOnLoss && eventLossAreYouSureTitle != null && !eventLossAreYouSureTitle.gameObject.activeSelf) {
            butterflyLossTitleText.gameObject.SetActive(false);
            lossTitleText.SetActive(false);
            butterFliesEscapedGraphic.SetActive(false);
            objectiveWidget.SetActive(false);
            eventLossAreYouSureInset.SetActive(true);
            eventLossAreYouSureTitle.SetActive(true);
            lossReasonText.gameObject.SetActive(false);
        } else {
            // Listeners learn whether an offer was accepted before the object is destroyed.
            if (OnDialogClosed != null) {
                OnDialogClosed(offerAccepted);
            }
            Destroy(gameObject);
        }
    }

    #endregion

    /// <summary>
    /// ShowDialog creates the instance, and lossDescription is set right after it, before Start
    /// runs, which is the order Start relies on.
    /// </summary>
    public static PointOfLossDialog CreatePointOfLossDialog (GameObject prefab, LossDescription lossType) {
        GameObject dialogBox = DialogManager.Instance.ShowDialog(prefab);
        PointOfLossDialog pol = dialogBox.GetComponent<PointOfLossDialog>();
        pol.lossDescription = lossType;
        return pol;
    }
    
}
