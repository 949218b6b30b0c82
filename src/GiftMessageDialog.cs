/*
 * Lets the player compose a row of charms for one recipient and send it either as a message alone
 * or attached to a gift. An Initialize overload must run first: it fetches the Facebook social
 * manager, which RefreshText needs, then builds the charm row, the labels and the gift icon, and
 * loads the recipient picture. The message box opens a keyboard dialog, and the list it returns on
 * closing replaces currentMessage and rebuilds the row. Sending goes to GiftingManager with the
 * charms joined by commas, runs the optional callback, closes the dialog and then reports a
 * charm-usage event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public sealed class GiftMessageDialog : Dialog {
    [SerializeField] private GameObject charmPrefab = null;
    [SerializeField] private GameObject keyboardPrefab = null;
    [SerializeField] private Transform charmMessageContainer = null;
    [SerializeField] private Transform friendCharmMessageContainer = null;
    [SerializeField] private Button sendButton = null;
    [SerializeField] private TMPro.TextMeshProUGUI buttonText = null;
    [SerializeField] private TMPro.TextMeshProUGUI sendingText = null;
    [SerializeField] private TMPro.TextMeshProUGUI recipientText = null;
    [SerializeField] private TMPro.TextMeshProUGUI senderText = null;
    [SerializeField] private GameObject emptyMessageText = null;
    [SerializeField] private Image giftIcon = null;
    [SerializeField] private FriendPicture friendPicture = null;

    private List<string> currentMessage = new List<string>();
    
    private string playerUid;
    private string giftKey;
    private Bejeweled.ISocial facebook;
    private string sourceName;
    private bool isCharmMessage;
    private Action callbackOnMessageSend;

    /// <summary>
    /// The gift overload stores a fixed gift key; the other overload leaves giftKey for
    /// RefreshGiftIcon to fill in.
    /// </summary>
    public void Initialize(string recipientUid, string giftKey, string sourceName, bool charmMessage, Action callback = null) {
        this.giftKey = giftKey;
        Initialize(recipientUid, sourceName, charmMessage, callback);
    }

    public void Initialize(string recipientUid, string sourceName, bool charmMessage, Action callback = null) {
        this.playerUid = recipientUid;
        this.sourceName = sourceName;
        this.isCharmMessage = charmMessage;
        this.callbackOnMessageSend = callback;
        
        this.facebook = Bejeweled.SocialFactory.GetSocialNetworkManager(Bejeweled.SocialNetwork.Facebook);
        Refresh();
        RefreshText();
        RefreshGiftIcon();
        if(friendPicture != null) {
            friendPicture.LoadImage(playerUid);
        }
    }

    #region Charm Button Press
    public override void OnCloseClick()
    {
        Close();
    }

    public void OnClickMessageBox() {
        GameObject keyboardObject = DialogManager.Instance.ShowDialog(keyboardPrefab, null);
        CharmKeyboard keyboard = keyboardObject.GetComponent<CharmKeyboard>();
        keyboard.SetKeyboardClosedCallback(OnKeyboardClosed);
    }

    // This is how we persist a friends charm message on the dialog
    public void SetFriendCharmMessage(List<string> charms) {
        // Each call appends widgets to the friend container without removing earlier ones, so a
        // second call repeats the row.
        int maxCharms = charms.Count;
        for(int i = 0; i < maxCharms; ++i) {
            GameObject charmObj = GameObject.Instantiate(charmPrefab);
            CharmWidget charm = charmObj.GetComponent<CharmWidget>();
            charmObj.transform.SetParent(friendCharmMessageContainer, false);
            charm.SetCharmAudioAux(1589723660u);
            charm.SetCharm(charms[i]);
        }
    }

    private void ClearMessage() {
        int maxChildren = charmMessageContainer.childCount;
        // Children are destroyed from the last index down. Unity defers Destroy to the end of the
        // frame, so the old widgets still count as children until then.
        for (int i = maxChildren - 1; i >= 0; i--)
        {
            GameObject.Destroy(charmMessageContainer.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Replaces the whole draft with the keyboard's result rather than appending to it, then
    /// redraws.
    /// </summary>
    private void OnKeyboardClosed(List<string> typed) {
        currentMessage = Bejeweled.BejUtil.CloneList<string>(typed);
        Refresh();
    }

    public void OnClickSendMessageButton() {
        if (isCharmMessage) {
            GiftingManager.instance.Message(giftKey, playerUid, GenerateCharmMessageString(), sourceName);
        }
        else {
            GiftingManager.instance.Gift(giftKey, playerUid, GenerateCharmMessageString(), sourceName);
        }

        if (callbackOnMessageSend != null) {
            callbackOnMessageSend();
        }

        Close();

        // The event is built from currentMessage after Close. A send with no charms is reported
        // with the Unused subtype.
        var type = isCharmMessage ? Bejeweled.Events.PlayerUsedCharms.Type.CharmsMessageOnly : Bejeweled.Events.PlayerUsedCharms.Type.GiftWithMessage;
        var subType = currentMessage.Count == 0 ? Bejeweled.Events.PlayerUsedCharms.SubType.Unused : Bejeweled.Events.PlayerUsedCharms.SubType.Used;
        var ev = new Bejeweled.Events.PlayerUsedCharms(type, subType, currentMessage, playerUid);
        Bejeweled.App.Instance.EventManager.SendEvent<Bejeweled.Events.PlayerUsedCharms>(ev);
    }
    #endregion

    private void Refresh() {
        ClearMessage();
        int maxCharms = currentMessage.Count;
        for(int i = 0; i < maxCharms; ++i) {
            GameObject charmObj = GameObject.Instantiate(charmPrefab);
            CharmWidget charm = charmObj.GetComponent<CharmWidget>();
            charmObj.transform.SetParent(charmMessageContainer, false);
            charm.SetCharmAudioAux(1589723660u);
            charm.SetCharm(currentMessage[i]);
        }
        emptyMessageText.SetActive(maxCharms == 0);

        // In message-only mode the send button is enabled only while at least one charm is placed;
        // gift mode leaves the button's state unchanged.
        if(isCharmMessage) {
            sendButton.interactable = maxCharms > 0;
        }
    }

    private void RefreshText() {
        Bejeweled.Platform.ILocalizer localizer = Bejeweled.App.Instance.Localizer;
        Dictionary<string, string> keyValues = new Dictionary<string, string>();

        // A missing profile falls back to the localized unknown-user name. Message mode shows the
        // bare name, while gift mode puts it into the recipient label template.
        Bejeweled.SocialProfile? friendProfile = facebook.GetProfile(playerUid);
        string friendName = friendProfile.HasValue?friendProfile.Value.firstName:localizer.GetLocalizedString("UnknownUserName", null);

        if (isCharmMessage) {
            localizer.UpdateTextWithString(recipientText, friendName);
        } else {
            keyValues["{PLAYER_NAME}"] = friendName;
            localizer.UpdateTextWithLocalizedString(recipientText, "GiftRecipientLabel", keyValues);
        }

        if (senderText != null) {
            // A second lookup with a null uid supplies the sender's name. It reuses keyValues and
            // overwrites the recipient name stored under the same key.
            Bejeweled.SocialProfile? myProfile = facebook.GetProfile(null);
            string myName = myProfile.HasValue?myProfile.Value.firstName:localizer.GetLocalizedString("UnknownUserName", null);
            keyValues["{PLAYER_NAME}"] = myName;
            localizer.UpdateTextWithLocalizedString(senderText, "GiftSenderLabel", keyValues);
        }

        if(isCharmMessage) {
            localizer.UpdateTextWithLocalizedString(sendingText, "SendMessageLabel", null);
            localizer.UpdateTextWithLocalizedString(buttonText, "SendMessageButton", null);
        }
        else {
            localizer.UpdateTextWithLocalizedString(sendingText, "SendingGiftLabel", null);
            localizer.UpdateTextWithLocalizedString(buttonText, "SendGiftButton", null);
        }
    }

    private void RefreshGiftIcon() {
        // Message mode swaps giftKey for the charm message key, which the send path then passes to
        // GiftingManager, and leaves the icon as it is.
        if(isCharmMessage) {
            giftKey = Bejeweled.GiftItems.CharmMessage.Key();
            return;
        }

        // Without a preset key, the recipient's gift of the day is chosen. The icon shows only if
        // a gift request to this recipient is allowed for that key.
        if(string.IsNullOrEmpty(giftKey)) {
            giftKey = SocialTrackedData.instance.GetGiftOfTheDay(playerUid, GiftOfTheDayManager.instance.giftKeys);
        }
        bool giftAllowed = SocialUtils.IsRequestAllowed(
            Lanronix.Facebook.RequestType.Gift, 
            giftKey,
            playerUid);

        if(giftAllowed) {
            var giftDesc = Bejeweled.GiftItems.FromKey(giftKey);
            giftIcon.sprite = giftDesc.SupplementalSprite;
            giftIcon.enabled = true;
        }
        else {
            giftIcon.enabled = false;
        }
    }

    private string GenerateCharmMessageString() {
        // For example, charms a, b, c become "a,b,c"; an empty draft yields null rather than an
        // empty string.
        return currentMessage.Count == 0 ? null : string.Join(",", currentMessage.ToArray());
    }
}
