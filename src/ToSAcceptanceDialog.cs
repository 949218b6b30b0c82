using UnityEngine;
using Bejeweled;
using UnityEngine.SceneManagement;
using Bejeweled.UI;
using Bejeweled.impl;
using UnityEngine.UI;
using System;
using Bejeweled.Events;
using Bejeweled.Legal;

/// Handles the ToS acceptance cycle.
public class ToSAcceptanceDialog : MonoBehaviour
{
    public string NextScene;

    // Age gate green button
    // Used when the user has entered an age (and therefore the button is enabled)
    public GameObject ButtonActive;

    // Age gate gray button
    // Used when the user has not entered an age (and therefore the button is disabled)
    public GameObject ButtonInactive;

    // Loading string
    // Show once user has clicked the age gate 'continue' button
    public GameObject LoadingString;

    // Displays the current age the user has selected
    public Text txtUserAge;

    // Displays the description text on the age gate
    public Text txtDescription;

    // Displays the "Continue" text on the age gate when the user has entered an age
    public Text txtContinueEnabled;

    // Displays the "Continue" text on the age gate when the user has not entered an age
    public Text txtContinueDisabled;

    // Dialog shown if we have trouble connecting to the internet
    public GameObject connectionErrorPopUp;

    // "Try Again" button which allows NimbleDataConnect to attempt to async again
    public GameObject buttonTryAgain;

    // Negation of the "Try Again" button in case there are connection issues
    public GameObject buttonTryAgainInactive;

    // Allows the user to drag the numeric slider to select an age
    [SerializeField]
    private Slider userAgeSlider;

    // Invoked once the ToS has been accepted
    private Action callback;

    // Hosts the legal links
    private static readonly LegalLinkLocator legalLinkLocator = new LegalLinkLocator();

    // The user's chosen age
    private int userAge;

    void Start()
    {
        if (App.Instance.Localizer.IsEUCountryCode())
        {
            App.Instance.Localizer.UpdateTextWithLocalizedString(this.txtDescription, "TermsOfServiceDescription_EU");
            App.Instance.Localizer.UpdateTextWithLocalizedString(this.txtContinueEnabled, "ButtonContinue");
            // Both Continue labels use the same key, so the enabled and disabled buttons read
            // alike.
            App.Instance.Localizer.UpdateTextWithLocalizedString(this.txtContinueDisabled, "ButtonContinue");
        }
        else
        {
            App.Instance.Localizer.UpdateTextWithLocalizedString(this.txtDescription, "TermsOfServiceDescription_ROW");
            App.Instance.Localizer.UpdateTextWithLocalizedString(this.txtContinueEnabled, "ButtonConfirm");
            App.Instance.Localizer.UpdateTextWithLocalizedString(this.txtContinueDisabled, "ButtonConfirm");
        }
        
        // Listen for NimbleDataConnect events when the user sets a valid age
        App.Instance.EventManager.RegisterListenerForEvent<NimbleRefreshAgeSuccess>(this.OnNimbleRefreshAgeSuccess);
        App.Instance.EventManager.RegisterListenerForEvent<NimbleRefreshAgeFailure>(this.OnNimbleRefreshAgeFailure);
    }

    /// <summary>
    /// Returns null if no dialog was shown. The callback is set only when the ToSAcceptanceDialog
    /// component is present, and this happens before Start runs.
    /// </summary>
    public static GameObject Create(GameObject template, Action callback)
    {
        var newDialog = DialogManager.Instance.ShowDialog(template, null);
        if (newDialog != null)
        {
            var acceptanceDialog = newDialog.GetComponent<ToSAcceptanceDialog>();
            if (acceptanceDialog != null)
            {
                acceptanceDialog.callback    = callback;
            }
        }
        
        return newDialog;
    }
    
    public void OnPaCPClicked()
    {
        UnityPlatform.StaticUnityPlatform.Get().OpenURL(legalLinkLocator.GetPaCPLink());
    }

    public void OnUAClicked()
    {
        UnityPlatform.StaticUnityPlatform.Get().OpenURL(legalLinkLocator.GetUALink());
    }

    // Called when the user clicks on the age gate.  Sets the age in AgeCompliance
    public void OnContinueClicked()
    {
        AgeCompliance.GetInstance().UserAge = this.userAge;
    }

    // Fires on NimbleDataConnect get_age SUCCESS
    void OnNimbleRefreshAgeSuccess(NimbleRefreshAgeSuccess success)
    {
        // Hides any popup left over from an earlier failure.
        connectionErrorPopUp.SetActive(false);
        //Store ToS Acceptance Confirmation
        StartCoroutine(DoContinueSequence());
    }

    // Fires on NimbleDataConnect get_age FAILURE
    void OnNimbleRefreshAgeFailure(NimbleRefreshAgeFailure failure)
    {
        // A failed check clears the chosen age, so the user has to pick an age again after
        // retrying.
        this.userAgeSlider.value = 0;
        this.ButtonActive.SetActive(false);
        this.ButtonInactive.SetActive(true);
        
        connectionErrorPopUp.SetActive(true);
        buttonTryAgainInactive.SetActive(true);
        buttonTryAgain.SetActive(false);
        
        StartCoroutine(CheckIfConnectedToInternet());
    }

    // Async connectivity test, different from NimbleDataConnect test.  Enables "Try Again" button
    // once we've regained a connection
    System.Collections.IEnumerator CheckIfConnectedToInternet()
    {
        // This polls every 2 seconds with no limit, and Try Again stays gray until a connection is
        // seen. Unity stops the coroutine if this object is destroyed or deactivated.
        while (!NetworkConnectionTester.IsConnectedToInternet())
        {
            yield return new WaitForSeconds(2);
        }

        buttonTryAgainInactive.SetActive(false);
        buttonTryAgain.SetActive(true);
    }

    // Allows NimbleDataConnect to attempt to check the age compliance
    public void OnRetryNimbleRefreshAgeCompliance()
    {
        AgeCompliance.GetInstance().Initialize();
        connectionErrorPopUp.SetActive(false);
    }

    // Responds to user interaction with the age slider gate
    public void OnSliderValueChanged()
    {
        // CeilToInt rounds any positive slider position up, so 0.2 shows and stores 1. Only
        // exactly 0 counts as no age entered.
        txtUserAge.text = Mathf.CeilToInt(userAgeSlider.value).ToString();
        userAge = Mathf.CeilToInt(userAgeSlider.value);

        if (userAge > 0)
        {
            ButtonActive.SetActive(true);
            ButtonInactive.SetActive(false);
        }
        else
        {
            ButtonActive.SetActive(false);
            ButtonInactive.SetActive(true);
        }
    }
    
    // Fires in the case of NimbleDataConnect SUCCESS.  Invokes custom callback.  Loads the
    // game shell
    System.Collections.IEnumerator DoContinueSequence()
    {
        // The flag is written before the callback and the scene load, so acceptance is saved even
        // if either of those throws. Because the value comes from bool.ToString(), the stored
        // string is "True".
        Bejeweled.impl.PlugIns.Instance.SaveValueToRegistry("TOSAccepted", true.ToString(), true);
        ButtonActive.SetActive(false);
        ButtonInactive.SetActive(true);
        LoadingString.SetActive(true);
        // Waiting a step lets the gray button and the loading text take effect before the callback
        // runs.
        yield return new WaitForFixedUpdate();
        
        if (this.callback != null)
        {
            this.callback();
        }
        yield return new WaitForFixedUpdate();

        // Loading a scene in single mode unloads this dialog, which triggers OnDestroy and removes
        // the event listeners.
        SceneManager.LoadScene(NextScene);
    }

    /// <summary>
    /// These calls must mirror the registrations in Start, or the event manager keeps delegates to
    /// a destroyed dialog.
    /// </summary>
    void OnDestroy()
    {
        // Stop listening for NimbleDataConnect Events
        App.Instance.EventManager.UnregisterListenerForEvent<NimbleRefreshAgeSuccess>(this.OnNimbleRefreshAgeSuccess);
        App.Instance.EventManager.UnregisterListenerForEvent<NimbleRefreshAgeFailure>(this.OnNimbleRefreshAgeFailure);
    } 
}
