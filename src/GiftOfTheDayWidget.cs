/*
 * Shows today's gift icon for one friend uid only while a gift request to that friend is allowed,
 * and otherwise shows the optional completed marker. The widget listens for sent Facebook requests
 * from Start until OnDestroy and reruns SetUID for the stored uid after each one, whatever its
 * outcome.
 */
using UnityEngine;
using UnityEngine.UI;
using Lanronix.Facebook;

public class GiftOfTheDayWidget : MonoBehaviour {
    public Image giftIcon;
    public GameObject giftCompletedObject;

    private string _uid;

    public void Start() {
        FacebookRequestManager.instance.OnRequestSent += OnFacebookRequest;
    }

    public void OnDestroy() {
        FacebookRequestManager.instance.OnRequestSent -= OnFacebookRequest;
    }

    public void SetUID(string uid) {
        // A null uid hides the icon but leaves the stored uid and the completed marker untouched.
        if(uid == null) {
            giftIcon.enabled = false;
            return;
        }
        _uid = uid;
        string giftToday = SocialTrackedData.instance.GetGiftOfTheDay(uid, GiftOfTheDayManager.instance.giftKeys);
        bool giftAllowed = SocialUtils.IsRequestAllowed(
            Lanronix.Facebook.RequestType.Gift,
            giftToday,
            uid);
        if(giftAllowed) {
            var giftDescription = Bejeweled.GiftItems.FromKey(giftToday);
            giftIcon.sprite = giftDescription.SupplementalSprite;
            giftIcon.enabled = true;
        }
        else {
            giftIcon.enabled = false;
        }
        if(giftCompletedObject != null) {
            giftCompletedObject.SetActive(!giftIcon.enabled);
        }
    }

    private void OnFacebookRequest(bool success, Lanronix.Facebook.RequestErrorType errorType, Lanronix.Facebook.ErrorDescription description) {
        Refresh();
    }

    private void Refresh() {
        if(_uid == null) {
            return;
        }
        SetUID(_uid);
    }
}
