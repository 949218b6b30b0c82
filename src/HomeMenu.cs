/*
 * Drives the home screen: it shows either a Facebook connect control or an invite-friends button,
 * depending on social compliance and login state. It also opens settings and the coin store, and
 * starts play. Refresh runs again whenever FacebookRequestManager raises OnDataLoaded. Pressing
 * play only starts the Exit animation; OnExitFinished then reports constellation progress as an
 * event and hands off to StartButton.
 */
using Bejeweled;
using Events = Bejeweled.Events;
using Facebook.Unity;
using Lanronix.Facebook;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class HomeMenu : MonoBehaviour {

	[SerializeField] GameObject SettingsDialogPrefab;
	[SerializeField] Animator Animator;

	[SerializeField] UIButtonEnterGame StartButton;
	[SerializeField] Button FacebookConnectButton;
    [SerializeField] GameObject FacebookConnectObject;
    [SerializeField] GameObject InviteFriendsButton;

	private ISocial facebook;

	void Start() {
		facebook = SocialFactory.GetSocialNetworkManager(SocialNetwork.Facebook);
        // Subscribing here needs the matching removal in OnDestroy, or the singleton's event would
        // keep calling Refresh on this destroyed menu.
        FacebookRequestManager.instance.OnDataLoaded += Refresh;
        Refresh();
    }

    void OnDestroy() {
        FacebookRequestManager.instance.OnDataLoaded -= Refresh;
    }

	public void OnFacebookConnectClick() {
		if(SocialFactory.CanAttemptSocialNetworkLogin(false)) {
			facebook.Login();
			// Refreshes right after Login so the buttons match whatever state Login leaves; later
			// changes arrive through OnDataLoaded.
			Refresh();
		}		
	}

    /// <summary>
    /// Three exclusive states: not compliant hides both controls, authenticated shows only invite,
    /// otherwise only connect is shown.
    /// </summary>
    void Refresh() {
        if(!SocialFactory.GetSocialNetworkManager(SocialNetwork.Facebook).IsCompliantForSocialFeatures()) {
            FacebookConnectObject.SetActive(false);
            InviteFriendsButton.SetActive(false);
        }
        else if(facebook.IsAuthenticated()) {
            FacebookConnectObject.SetActive(false);
            InviteFriendsButton.SetActive(true);
        }
        else {
            FacebookConnectObject.SetActive(true);
            InviteFriendsButton.SetActive(false);
        }
    }

	public void OnSettingsClick() {
		DialogManager.Instance.ShowDialog(SettingsDialogPrefab);
	}

	public void OnStoreClick() {
		Hud.Instance.ShowCoinStore("Splash Coin HUD", true);
	}

	public void OnPlayButtonClick() {
		Animator.Play("Exit");
	}

	public void OnExitFinished() {
		// The cast throws InvalidCastException if the local profile is not a
		// ConstellationsPlayerProfile.
		var profile = (Bejeweled.Meta.Proto.Constellations.ConstellationsPlayerProfile) App.Instance.LocalPlayer.Profile;
		var controller = profile.constellationsController;
		App.Instance.EventManager.SendEvent(
			new Events.ConstellationsMetadata {
				PendingStars = controller.pendingStarCount,
				CurrentConstellationIndex = controller.currentConstellationIndex,
				CurrentSubConstellationIndex = controller.currentSubConstellationIndex
			} 
		);
		StartButton.OnClick();
	}

}
