/*
 * Shows the result screen for a store purchase attempt and reports the player's choice back
 * through a callback. Create opens the dialog through DialogManager and copies the type, offer and
 * purchase callbacks onto its component. Unity's Start then calls SetupDialog, which picks the
 * title, the description, the visible buttons and, on success, one cell per offer item. The button
 * handlers lead to Finish, which maps the type to a Result, invokes the result callback and
 * destroys the dialog. On a success with an animator, a coroutine plays the purchase effect before
 * Finish runs, and Retry re-issues the purchase before finishing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Bejeweled;

/// <summary>
/// This class displays the confirmation dialog after a purchase has succeeded or failed.
/// </summary>
public class StoreConfirmationDialog : MonoBehaviour
{

    // Min length to hold the coins animation, even if it's shorter than that.
    [SerializeField] float animationHoldMinimum;
    /// <summary>
    /// SetupDialog hides all three buttons and then shows only the ones the current Type allows,
    /// for example Retry and Close for FailedWithGeneralError.
    /// </summary>
    public GameObject CloseButton;
    public GameObject ContinueButton;
    public GameObject RetryButton;

    /// <summary>
    /// Receives TITLE_SUCCESS, TITLE_FAIL or TITLE_DEFERRED, depending on the type.
    /// </summary>
    public TextMeshProUGUI Title;
    /// <summary>
    /// Only one of the two description objects is active at a time, and the active one's
    /// TextMeshProUGUI receives the localized description.
    /// </summary>
    public GameObject DescriptionSuccess;
    public GameObject DescriptionFail;

    /// <summary>
    /// One copy is instantiated under _cellsTransform for each icon item in a successful offer.
    /// </summary>
    public GameObject StoreConfirmationCellPrefab;

    /// <summary>
    /// When this is null, a successful dialog finishes at once instead of playing the purchase
    /// effect.
    /// </summary>
    public Animator PurchaseEffectAnimator;
    [SerializeField] private Transform _cellsTransform;

    /// <summary>
    /// Set by Create and switched to Retry by Retry(); it drives both SetupDialog and the Result
    /// that Finish chooses.
    /// </summary>
    private Type _type;
    /// <summary>
    /// The offer and the three purchase callbacks are kept so Retry can re-issue the same purchase;
    /// SetupDialog also reads the offer's items for a Success dialog.
    /// </summary>
    private Bejeweled.IOffer _offer;
    private Bejeweled.OnOfferDelegate _onSuccess;
    private Bejeweled.OnMTXErrorDelegate _onCancelled;
    private Bejeweled.OnOfferDelegate _onDeferred;

    public delegate void OnDialogResultDelegate(Result result);

    /// <summary>
    /// May be null; it receives DoNothing from the settings button, or the result that Finish
    /// computes.
    /// </summary>
    private OnDialogResultDelegate _onDialogResult;

    /// <summary>
    /// Set by SetupDialog to the tutorial sequence of the last offer item that is a TemporalItem
    /// with an incomplete sequence; Finish starts it on success.
    /// </summary>
    private Bejeweled.Ui.DialogSequence _dialogSequence;
    /// <summary>
    /// While the purchase effect runs, this makes the Close and Continue handlers ignore clicks, so
    /// a second click can neither start another coroutine nor finish early.
    /// </summary>
    private bool animationInProgress;

    public enum Type
    {
        Success,
        Retry,
        FailedWithNoNetwork,
        FailedWithNoSynergyService,
        FailedWithInternalError,
        FailedWithGeneralError,
        FailedWithReceiptVerification,
        FailedWithUserCancellation,
        FailedWithInAppPurchaseNotAllowed,
        FailedWithNoGoogleAccount,
        FailedWithAlreadyClaimed,
        FailedWithInsufficientCoins,
        PurchaseDeferred
    }

    /// <summary>
    /// Finish returns DismissStore for every type its switch does not list.
    /// </summary>
    public enum Result
    {
        DismissStore = 0,
        DoNothing = 1,
        DismissConfirmation = 2,
        Retry = 3,
        ShowCoinsTab = 4
    }

    /// <summary>
    /// These are localization keys handed to the Localizer, not display text.
    /// </summary>
    public const string TITLE_SUCCESS = "StoreConfirmationDialogSuccessTitle";
    public const string TITLE_FAIL = "StoreConfirmationDialogFailTitle";
    public const string TITLE_DEFERRED = "StoreConfirmationDialogDeferredTitle";

    public const string DESCRIPTION_SUCCESS = "StoreConfirmationDialogSuccessDescription";
    public const string DESCRIPTION_FAILED_NO_NETWORK = "StoreConfirmationDialogFailNoNetwork";
    public const string DESCRIPTION_FAILED_NO_SYNERGY = "StoreConfirmationDialogFailNoSynergy";
    public const string DESCRIPTION_FAILED_INTERNAL_ERROR = "StoreConfirmationDialogFailInternalError";
    public const string DESCRIPTION_FAILED_GENERAL_ERROR = "StoreConfirmationDialogFailGeneralError";
    public const string DESCRIPTION_FAILED_USER_CANCELED = "StoreConfirmationDialogFailUserCanceled";
    public const string DESCRIPTION_FAILED_IAP_DISABLED = "StoreConfirmationDialogFailIAPDisabled";
    public const string DESCRIPTION_FAILED_NO_GOOGLE_ACCOUNT = "StoreConfirmationDialogFailNoGoogleAccount";
    public const string DESCRIPTION_FAILED_DEFERRED = "StoreConfirmationDialogFailDeferred";
    public const string DESCRIPTION_FAILED_ALREADY_CLAIMED = "StoreConfirmationDialogFailAlreadyClaimed";
    public const string DESCRIPTION_FAILED_INSUFFICIENT_COINS = "StoreConfirmationDialogFailInsufficientCoins";

    /// <summary>
    /// Returns null when the template is null or ShowDialog returns null; if the spawned object
    /// lacks this component, the dialog is returned unconfigured and keeps the default type,
    /// Success.
    /// </summary>
    public static GameObject Create(GameObject template, Type type, OnDialogResultDelegate onDialogResult = null, Bejeweled.IOffer offer = null, Bejeweled.OnOfferDelegate onSuccess = null, Bejeweled.OnMTXErrorDelegate onCancelled = null, Bejeweled.OnOfferDelegate onDeferred = null)
    {
        GameObject dialog = null;

        if (template != null)
        {
            dialog = DialogManager.Instance.ShowDialog(template, null);
        }

        if (dialog != null)
        {
            StoreConfirmationDialog confirmDialog = dialog.GetComponent<StoreConfirmationDialog>();
            if (confirmDialog != null)
            {
                // These fields are assigned before the dialog's Start runs, which is when
                // SetupDialog reads them.
                confirmDialog._type = type;
                confirmDialog._offer = offer;
                confirmDialog._onSuccess = onSuccess;
                confirmDialog._onCancelled = onCancelled;
                confirmDialog._onDeferred = onDeferred;
                confirmDialog._onDialogResult = onDialogResult;
            }
        }
        return dialog;
    }

    /// <summary>
    /// Behaves exactly like OnContinueButtonClicked.
    /// </summary>
    public void OnCloseButtonClicked()
    {
        if (animationInProgress)
        {
            return;
        }

        // For a successful purchase with an effect animator, Finish is delayed until the animation
        // ends.
        if (_type == Type.Success && PurchaseEffectAnimator != null)
        {
            StartCoroutine(AnimatePurchaseCoroutine());
        }
        else
        {
            Finish();
        }
    }

    public void OnContinueButtonClicked()
    {
        if (animationInProgress)
        {
            return;
        }

        if (_type == Type.Success && PurchaseEffectAnimator != null)
        {
            StartCoroutine(AnimatePurchaseCoroutine());
        }
        else
        {
            Finish();
        }
    }

    public void OnRetryButtonClicked()
    {
        Retry();
    }

    /**
    * Handles clicking the 'take me to settings' button
    **/
    public void OnSettingsButtonClicked() 
    {
        // Reports DoNothing so the store stays open, then opens the device settings and destroys
        // the dialog without going through Finish.
        if (_onDialogResult != null) 
        {
            _onDialogResult( StoreConfirmationDialog.Result.DoNothing );
        }
        App.Instance.PlugIns.OpenSettingsApp();
        Destroy(gameObject);
    }

    private IEnumerator<object> AnimatePurchaseCoroutine()
    {
        // Set before the first yield, so clicks are ignored for the whole effect.
        animationInProgress = true;
        PurchaseEffectAnimator.gameObject.SetActive(true);
        yield return null; // wait one frame so the animator state will be updated

        // Reads the length of layer 0's current state and waits at least animationHoldMinimum;
        // with a 0.8 s state and a 1.5 s minimum it waits 1.5 s, and with a 2 s state it waits 2
        // s.
        float animationLength = Math.Max(animationHoldMinimum, PurchaseEffectAnimator.GetCurrentAnimatorStateInfo(0).length);

        yield return new WaitForSeconds(animationLength);

        // The collect animation plays only when the most recent currency widget is active and
        // enabled.
        if (CurrencyWidget.LastInstance != null && CurrencyWidget.LastInstance.isActiveAndEnabled)
        {
            CurrencyWidget.LastInstance.PlayCollectAnimation();
        }

        PurchaseEffectAnimator.gameObject.SetActive(false);
        animationInProgress = false;
        // The type is still Success here, so Finish also starts any pending tutorial sequence.
        Finish();

    }

    /**
     * Handles retry logic, sets the dialog type to retry and displays it.
     */
    private void Retry()
    {
        // Re-issues the purchase with the offer and callbacks first supplied; its outcome arrives
        // later through those callbacks, not through this dialog.
        App.Instance.LocalPlayer.Profile.PurchaseOffer(_offer, _onSuccess, _onCancelled, _onDeferred);

        // Switching the type makes Finish report Result.Retry.
        _type = Type.Retry;
        Finish();
    }

    /**
     * Based on the dialog type this destroys itself along with the store and sends the result back
     */
    private void Finish()
    {
        // The default DismissStore covers Success, no network, no synergy service, receipt
        // verification, purchases not allowed, no Google account, already claimed and deferred.
        var result = Result.DismissStore;
        switch (_type)
        {
            case Type.FailedWithInternalError:
            case Type.FailedWithGeneralError:
            case Type.FailedWithUserCancellation:
                result = Result.DoNothing;
                break;
            case Type.FailedWithInsufficientCoins:
                result = Result.ShowCoinsTab;
                break;
            case Type.Retry:
                result = Result.Retry;
                break;
            case Type.Success:
                // Only SetupDialog's success branch sets _dialogSequence, so for other types this
                // stays null.
                if (_dialogSequence != null)
                {
                    _dialogSequence.Begin("PurchaseComplete");
                }
                break;
        }

        // The callback runs before Destroy, so the receiver sees the result while this dialog
        // still exists.
        if (_onDialogResult != null)
        {
            _onDialogResult(result);
        }

        Destroy(gameObject);
    }

    /**
     * Sets up the dialog based on the dialog type.
     */
    private void SetupDialog()
    {
        // The cells container is hidden for every type and shown again only for Success.
        _cellsTransform.gameObject.SetActive(false);

        if (_type == Type.Success)
        {
            DescriptionSuccess.SetActive(true);
            DescriptionFail.SetActive(false);
        }
        else 
        {
            DescriptionSuccess.SetActive(false);
            DescriptionFail.SetActive(true);
        }

        // Chosen from the type, so the text that gets updated is always on the description object
        // made visible above.
        var descriptionTextField = _type == Type.Success
                             ? DescriptionSuccess.GetComponent<TextMeshProUGUI>()
                             : DescriptionFail.GetComponent<TextMeshProUGUI>();
		
        CloseButton.SetActive(false);
        ContinueButton.SetActive(false);
        RetryButton.SetActive(false);
		
        switch (_type)
        {
            case Type.Success:

                App.Instance.Localizer.UpdateTextWithLocalizedString(Title,TITLE_SUCCESS );
                DescriptionSuccess.SetActive(true);
                DescriptionFail.SetActive(false);

                App.Instance.Localizer.UpdateTextWithLocalizedString(descriptionTextField, DESCRIPTION_SUCCESS );
                _cellsTransform.gameObject.SetActive(true);
                // Maps each content item to its quantity; every IIconItem gets a cell with that
                // quantity, and any other item is logged and gets no cell.
                Dictionary<Bejeweled.Content.IContentItem, int> items = _offer.Items();
                foreach (KeyValuePair<Bejeweled.Content.IContentItem, int> item in items)
                {
                    Bejeweled.Content.IIconItem iconItem = item.Key as Bejeweled.Content.IIconItem;
                    if (iconItem != null)
                    {
                        var storeConfirmationCell = Instantiate(StoreConfirmationCellPrefab).GetComponent<StoreConfirmationCell>();
                        storeConfirmationCell.Initialize(iconItem, item.Value);
                        storeConfirmationCell.transform.SetParent(_cellsTransform, false);
                    }
                    else
                    {
                        Debug.LogError("Offer: " + _offer.Key() + " contains non-IIconItem: " + item.Key.Key());
                    }
                    // This check is independent of the icon check, so one item can both show a
                    // cell and supply the tutorial sequence; a later match overwrites an earlier
                    // one.
                    Bejeweled.Content.TemporalItem temporalItem = item.Key as Bejeweled.Content.TemporalItem;
                    if (temporalItem != null && temporalItem.TutorialSequence != null && !temporalItem.TutorialSequence.IsComplete())
                    {
                        _dialogSequence = temporalItem.TutorialSequence;
                    }
                }

                ContinueButton.SetActive(true);
                break;

            case Type.FailedWithNoNetwork:
                App.Instance.Localizer.UpdateTextWithLocalizedString(Title,TITLE_FAIL );
                App.Instance.Localizer.UpdateTextWithLocalizedString(descriptionTextField, DESCRIPTION_FAILED_NO_NETWORK );
                ContinueButton.SetActive(true);
                break;
            case Type.FailedWithNoSynergyService:
                App.Instance.Localizer.UpdateTextWithLocalizedString(Title,TITLE_FAIL);
                App.Instance.Localizer.UpdateTextWithLocalizedString(descriptionTextField, DESCRIPTION_FAILED_NO_SYNERGY);
                ContinueButton.SetActive(true);
                break;

            // Retry is offered only for internal, general and user-cancellation failures, the same
            // three types that Finish maps to DoNothing, so the store stays open.
            case Type.FailedWithInternalError:
                App.Instance.Localizer.UpdateTextWithLocalizedString(Title,TITLE_FAIL );
                App.Instance.Localizer.UpdateTextWithLocalizedString(descriptionTextField, DESCRIPTION_FAILED_INTERNAL_ERROR );
                RetryButton.SetActive(true);
                CloseButton.SetActive(true);
                break;

            case Type.FailedWithGeneralError:
                App.Instance.Localizer.UpdateTextWithLocalizedString(Title,TITLE_FAIL );
                App.Instance.Localizer.UpdateTextWithLocalizedString(descriptionTextField, DESCRIPTION_FAILED_GENERAL_ERROR );
                RetryButton.SetActive(true);
                CloseButton.SetActive(true);
                break;
                
            case Type.FailedWithAlreadyClaimed:
                App.Instance.Localizer.UpdateTextWithLocalizedString(Title,TITLE_FAIL );
                App.Instance.Localizer.UpdateTextWithLocalizedString(descriptionTextField, DESCRIPTION_FAILED_ALREADY_CLAIMED );
                CloseButton.SetActive(true);
                break;

            case Type.FailedWithReceiptVerification:
                App.Instance.Localizer.UpdateTextWithLocalizedString(Title,TITLE_FAIL );
                // A receipt-verification failure shows the fail title, an empty description and
                // only a Close button.
                App.Instance.Localizer.UpdateTextWithString(descriptionTextField, "");
                CloseButton.SetActive(true);
                break;

            case Type.FailedWithUserCancellation:
                App.Instance.Localizer.UpdateTextWithLocalizedString(Title,TITLE_FAIL );
                App.Instance.Localizer.UpdateTextWithLocalizedString(descriptionTextField, DESCRIPTION_FAILED_USER_CANCELED );
                RetryButton.SetActive(true);
                CloseButton.SetActive(true);
                break;

            case Type.FailedWithInAppPurchaseNotAllowed:
                App.Instance.Localizer.UpdateTextWithLocalizedString(Title,TITLE_FAIL );
                App.Instance.Localizer.UpdateTextWithLocalizedString(descriptionTextField, DESCRIPTION_FAILED_IAP_DISABLED );
                ContinueButton.SetActive(true);
                break;

            case Type.FailedWithNoGoogleAccount:
                App.Instance.Localizer.UpdateTextWithLocalizedString(Title,TITLE_FAIL );
                App.Instance.Localizer.UpdateTextWithLocalizedString(descriptionTextField, DESCRIPTION_FAILED_NO_GOOGLE_ACCOUNT );
                ContinueButton.SetActive(true);
                break;
            case Type.FailedWithInsufficientCoins:
                App.Instance.Localizer.UpdateTextWithLocalizedString(Title,TITLE_FAIL);
                App.Instance.Localizer.UpdateTextWithLocalizedString(descriptionTextField, DESCRIPTION_FAILED_INSUFFICIENT_COINS);
                ContinueButton.SetActive(true);
                break;
            // A deferred purchase gets its own title and a Continue button, and Finish reports
            // DismissStore for it.
            case Type.PurchaseDeferred:
                App.Instance.Localizer.UpdateTextWithLocalizedString(Title,TITLE_DEFERRED);
                App.Instance.Localizer.UpdateTextWithLocalizedString(descriptionTextField, DESCRIPTION_FAILED_DEFERRED);
                ContinueButton.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Runs after Create has copied the type and callbacks, so SetupDialog sees them.
    /// </summary>
    private void Start()
    {
        animationInProgress = false;
        SetupDialog();
    }
}
