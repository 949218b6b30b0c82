/*
 * Opens the LiveHub dialog from a button. A click opens at the override page set through
 * SetFueOverrideIndex, or else at the first page with a badge, and reports the action. ShowPage
 * creates the dialog through DialogManager on first use, or moves an open hub to the page, and
 * sends ScreenVeilEnabled. When the hub closes, the reference is cleared and ScreenVeilDisabled is
 * sent.
 */
using Bejeweled;
using Bejeweled.Notifications;
using Bejeweled.Platform;
using Bejeweled.Events;
using UnityEngine;
using UnityEngine.Events;
using Lanronix.Facebook;
using UnityEngine.UI;

public class LiveHubWidget : MonoBehaviour
{
	#region Fields

	[SerializeField]
	private Button button;

	[SerializeField]
	private GameObject liveHubPrefab;

	private LiveHub liveHub;
	/// <summary>
	/// -1 means no override. ShowPage resets it, so an override applies to one opening only.
	/// </summary>
	private int fueOverrideIndex = -1;

	#endregion

	#region Methods

	private void Start()
	{
		this.button.onClick.AddListener(this.HandleClick);
	}

	private void HandleClick()
	{
		if (this.fueOverrideIndex == -1) 
		{
			this.ShowLiveHubOpenAtFirstNotification ();
		} 
		else 
		{
			this.ShowPage (this.fueOverrideIndex);
		}

		CopernicusObject.instance.ReportUIBehavior(SourceNames.Map, "LiveHub", string.Empty, "Open");
	}

	public void ShowPage(int pageIndex)
	{
		if (this.liveHub == null)
		{
			GameObject dialogObject = DialogManager.Instance.ShowDialog(this.liveHubPrefab);
			this.liveHub = dialogObject.GetComponent<LiveHub>();
			this.liveHub.OnClosed += this.OnLiveHubClosed;
			// A newly created hub gets its start page here rather than through GotoPage.
			this.liveHub.InitialPage = pageIndex;
		}
		else
		{
			this.liveHub.GotoPage(pageIndex, false);
		}

		this.fueOverrideIndex = -1;
		
        if ( App.Instance != null && App.Instance.EventManager != null )
        {
            App.Instance.EventManager.SendEvent<ScreenVeilEnabled>();
        }
	}

	private void OnLiveHubClosed()
	{
		this.liveHub = null;

        if ( App.Instance != null && App.Instance.EventManager != null )
        {
            App.Instance.EventManager.SendEvent<ScreenVeilDisabled>();
        }
	}

	public void ShowLiveHubOpenAtFirstNotification()
	{
		int firstNotificationPageIndex = this.GetFirstNotification();
		this.ShowPage(firstNotificationPageIndex);
	}

	public void Close()
    {
		if (this.liveHub != null) 
		{
			this.liveHub.Close ();
		}
    }
    
    public void SetFueOverrideIndex(int index)
    {
		this.fueOverrideIndex = index;
 	}

	/// <summary>
	/// The page index is the position of the first checker, in GetComponents order, that reports a
	/// badge. For example, with checkers A, B and C where only B reports one, the result is 1. With
	/// no badge at all the result is 0.
	/// </summary>
	private int GetFirstNotification()
	{
		LiveHubBadgeChecker[] checkers = this.gameObject.GetComponents<LiveHubBadgeChecker> ();

		for (int i = 0; i < checkers.Length; i++) 
		{
			LiveHubBadgeChecker checker = checkers [i];

			if (checker.CheckBadge ()) 
			{
				return i;
			}
		}

		return 0;
	}

	#endregion
}
