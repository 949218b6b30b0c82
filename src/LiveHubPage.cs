/*
 * One page inside LiveHub. Initialize stores the hub, hides the content and starts a coroutine
 * that re-enables it a frame later and collects every child Button. SetAsActive records whether
 * the page is the hub's active one, enables or disables those buttons when
 * disableButtonsOnActivate is set, and raises OnActivate. OnPageChange shows the button FUE for
 * the page's triggers when it becomes active. OnClose hides the listed objects.
 */
using UnityEngine;
using System.Collections;
using Vectrosity;
using System.Collections.Generic;
using UnityEngine.UI;
using Bejeweled;
using Bejeweled.Platform;
using Lanronix.Facebook;
using System;
using Bejeweled.FUE;

/// <summary>
/// Live hub page.
/// </summary>
public class LiveHubPage : MonoBehaviour 
{
    #region Delegates

    /// <summary>
    /// Starts with an empty handler, so raising it with no subscribers needs no null check.
    /// </summary>
    public event Action<bool> OnActivate = (a) => { };

	#endregion

	#region Fields

	[SerializeField]
	private GameObject content;

	[SerializeField]
	private GameObject[] hideOnClose;
	
	[SerializeField]
	private GameObject inactiveOverlay;

	[SerializeField]
	private bool disableButtonsOnActivate = true;

    [SerializeField]
    private FUETrigger[] fueTriggers;

	private LiveHub liveHub;
	private UnityEngine.UI.Button[] buttonsToEnableOnActivate;
    private Bejeweled.FUE.IFUEController fueController;

    #endregion

    #region Properties
    /// <summary>
    /// Writing this directly skips the button update and the OnActivate event that SetAsActive
    /// performs.
    /// </summary>
    public bool ActiveInHub { get; set;  }

	#endregion

	#region Methods

	/// <summary>
	/// Initialize the specified liveHub.
	/// </summary>
	/// <param name="liveHub">Hub.</param>
	public void Initialize(LiveHub liveHub)
	{
		this.liveHub = liveHub;
        this.fueController = new Bejeweled.FUE.FUEController(null);
		this.content.SetActive (false);
        this.StartCoroutine (this.InitializeContent ());
    }

    private IEnumerator InitializeContent()
    {
        yield return null;

        this.content.SetActive (true);
		// Passing true also collects buttons on inactive children, so they are toggled as well.
		this.buttonsToEnableOnActivate = GetComponentsInChildren<UnityEngine.UI.Button>(true);
    }

	public void OnCancelClick()
	{
		this.liveHub.OnBackButtonPress ();
	}

	/// <summary>
	/// Sets true when the page is visible.
	/// </summary>
	/// <param name="active">If set to <c>true</c> active.</param>
	public void SetAsActive(bool active)
	{
		// Calls with an unchanged value do nothing, and the event is not raised again.
		if (this.ActiveInHub != active) 
		{
			this.ActiveInHub = active;			
			this.UpdateButtons ();

			this.OnActivate(this.ActiveInHub);
		}
	}

    public void OnPageChange( bool isActivePage)
    {
        if ( isActivePage &&this.fueController.ShouldShowButtonFUE( fueTriggers ))
         {
             this.fueController.ShowButtonFUE( fueTriggers );
         }
    }

	public void OnClose()
	{
        for(int i = 0; i < this.hideOnClose.Length; i++)
        {
            this.hideOnClose[i].SetActive(false);
        }
    }

    private void UpdateButtons()
    {
        // The button array is null until the coroutine has run. A SetAsActive in that first frame
        // stores ActiveInHub but leaves the buttons untouched.
        if (this.disableButtonsOnActivate && this.buttonsToEnableOnActivate != null) 
		{
			for (int i = 0; i < this.buttonsToEnableOnActivate.Length; i++) 
			{
				UnityEngine.UI.Button button = this.buttonsToEnableOnActivate [i];
				button.enabled = this.ActiveInHub;
			}
		}
	}

	#endregion
}
