/*
 * Switches between a not-connected panel and the gifts page visuals according to Facebook
 * authentication. Refresh runs at Start and whenever FacebookRequestManager finishes loading data
 * or the gifts page reports changed gifts. OnDestroy removes both subscriptions.
 */
using Bejeweled;
using Bejeweled.Events;
using Bejeweled.Notifications;
using Bejeweled.Platform;
using Bejeweled.UI;
using UnityEngine;
using Lanronix.Facebook;

public class MessageCenter : MonoBehaviour
{
    #region Fields

    [SerializeField]
    private GameObject notConnectedGameObject;

    [SerializeField]
    private GiftsPage giftsPage;

    private ISocial facebook;

	#endregion

	#region MonoBehaviour Methods

	private void Start()
	{
		this.facebook = SocialFactory.GetSocialNetworkManager(SocialNetwork.Facebook);

		// Subscribes to a shared singleton. The matching removal in OnDestroy keeps it from
		// calling into this destroyed component.
		FacebookRequestManager.instance.OnDataLoaded += this.Refresh;
        this.giftsPage.hasGiftsChanged += this.Refresh;

        this.Refresh ();
	}

	private void OnDestroy()
	{
		FacebookRequestManager.instance.OnDataLoaded -= this.Refresh;
        this.giftsPage.hasGiftsChanged -= this.Refresh;
    }

    #endregion

    #region Methods (Private)

    private void Refresh()
    {
        // Exactly one of the two objects is active after each refresh.
        if (this.facebook.IsAuthenticated())
        {
            this.notConnectedGameObject.SetActive(false);
            this.giftsPage.visualGameObject.SetActive(true);
        }
        else
        {
            this.notConnectedGameObject.SetActive(true);
            this.giftsPage.visualGameObject.SetActive(false);
        }
    }

    #endregion
}
