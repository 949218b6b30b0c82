/*
 * One row in the message lists, filled from a gift, a gift group, a full-lives group, a request or
 * a suggestion. Each Set method stores the item and whether it can be used, picks the icon, count
 * and friend picture, and fills a localized template. The template receives the friend's first
 * name from the Facebook profile, or the localized unknown name, plus the item name. OnClicked
 * acts on the stored item's runtime type, and OnReplyClicked opens a charm reply dialog that
 * passes the cell's charm list.
 */
using System.Collections.Generic;
using Vectrosity;
using TMPro;
using Bejeweled.Content;
using UnityEngine;
using UnityEngine.UI;
using Bejeweled;
using Bejeweled.Notifications;
using Bejeweled.Platform;
using Lanronix.Facebook;
using UnityEngine.Events;

public class MessageCell : MonoBehaviour 
{
	#region Fields

	[SerializeField]
	private Image iconImage;

	[SerializeField]
	private TextMeshProUGUI countText;

	[SerializeField]
	private TextMeshProUGUI descriptionText;

	[SerializeField]
	private TextMeshProUGUI charmMessageDescriptionText;

	[SerializeField]
	private FriendPicture friendPicture;

	[SerializeField]
	private GameObject replyButton;

    [SerializeField]
    private GameObject charmPrefab;

    [SerializeField]
    private Transform charmMessageContainer;

    [SerializeField]
    private GameObject giftMessagePrefab;

    [SerializeField]
    private GameObject charmMessagePrefab;

    /// <summary>
    /// Holds whatever the last Set call received. OnClicked and OnReplyClicked branch on its
    /// runtime type.
    /// </summary>
    private object _item;
    /// <summary>
    /// Only SetGiftObject and SetRequestObject assign this list. The other Set methods leave it
    /// unchanged, and OnReplyClicked hands it to the reply dialog.
    /// </summary>
    private List<string> charmMessage;
    #endregion

    #region Properties

    public object item
	{
		get { return _item; }
	}

	/// <summary>
	/// Only SetLivesFull sets this to false. Every other Set method sets it back to true.
	/// </summary>
	private bool _isUseable = true;

	public bool isUseable
	{
		get { return _isUseable; }
	}

	#endregion

	#region Methods

	public void SetGiftObject(GiftObject giftObject)
	{
		this._item = giftObject;
		this._isUseable = true;

		GiftDescription giftDescription = GiftItems.FromKey (giftObject.GiftKey);

		// A charm message hides the icon and the normal description, shows the charm text, and
		// shows the reply button when one is assigned. Any other gift goes back to the normal item
		// row.
		if (giftDescription == GiftItems.CharmMessage)
		{
			this.iconImage.gameObject.SetActive (false);

			this.descriptionText.gameObject.SetActive (false);
			this.charmMessageDescriptionText.gameObject.SetActive (true);

			if (this.replyButton != null) 
			{
				this.replyButton.SetActive (true);
			}
		}
		else
		{
			if (this.replyButton != null) 
			{
				this.replyButton.SetActive (false);
			}

			ShowItemRow ();
			this.iconImage.sprite = giftDescription.SupplementalSprite;
		}

		// A single gift never shows a count.
		this.countText.enabled = false;

		this.friendPicture.LoadImage(giftObject.Uid);

		ISocial facebook = SocialFactory.GetSocialNetworkManager (SocialNetwork.Facebook);
		// The profile is nullable. When no profile is known, the player name falls back to the
		// localized "UnknownUserName" string.
		SocialProfile? friend = facebook.GetProfile (giftObject.Uid);

		Dictionary<string, string> replacementStrings = new Dictionary<string, string>();

		ILocalizer localizer = App.Instance.Localizer;

		replacementStrings ["{PLAYER_NAME}"] = friend.HasValue ? friend.Value.firstName : localizer.GetLocalizedString ("UnknownUserName");
		replacementStrings ["{ITEM_NAME}"] = giftDescription.NameSingular ();

		// A single gift always uses the single-user singular template. The same replacements also
		// fill the charm text below.
		string descriptionTextKey = "MessageCellDescriptionTextSingleUserSingularItem";

        localizer.UpdateTextWithLocalizedString(this.descriptionText, descriptionTextKey, replacementStrings);

        string charmMessageKey = "MessageCellCharmMessageText";

        localizer.UpdateTextWithLocalizedString(this.charmMessageDescriptionText, charmMessageKey, replacementStrings);

        // Each charm entry becomes its own CharmWidget. The widgets of a previous call on a reused
        // cell are removed first.
        if (this.charmPrefab != null && this.charmMessageContainer != null)
        {
            foreach (Transform child in this.charmMessageContainer)
            {
                Destroy(child.gameObject);
            }
            // A null list creates no widgets and leaves charmMessage null.
            charmMessage = giftObject.GetCharmMessage();
            if (charmMessage != null)
            {
                int loopCount = charmMessage.Count;
                for (int i = 0; i < loopCount; i++)
                {
                    GameObject emojiMessage = GameObject.Instantiate(this.charmPrefab);
                    var charmWidget = emojiMessage.GetComponent<CharmWidget>();
                    // Passing false keeps the prefab's local position and scale under the
                    // container instead of its world placement.
                    emojiMessage.transform.SetParent(this.charmMessageContainer, false);
                    charmWidget.SetCharm(charmMessage[i]);
                }
            }
        }
    }

	public void SetGiftGroup(GiftGroup giftGroup)
	{
		this._item = giftGroup;
		this._isUseable = true;

		ILocalizer localizer = App.Instance.Localizer;

		GiftDescription giftDescription = GiftItems.FromKey (giftGroup.GiftKey);

		ShowItemRow ();
		this.iconImage.sprite = giftDescription.SupplementalSprite;

		// A group shows its total quantity as the count.
		this.countText.enabled = true;
		localizer.UpdateTextWithString (this.countText, giftGroup.Quantity.ToString ());

		this.friendPicture.LoadImage(giftGroup.LeadUid);

		string descriptionTextKey;

		ISocial facebook = SocialFactory.GetSocialNetworkManager (SocialNetwork.Facebook);
		Dictionary<string, string> replacementStrings = new Dictionary<string, string>();

		SocialProfile? friend = facebook.GetProfile (giftGroup.LeadUid);
		replacementStrings ["{PLAYER_NAME}"] = friend.HasValue ? friend.Value.firstName : localizer.GetLocalizedString ("UnknownUserName");

		// Picks the template from the sender count and the quantity. For example, 3 senders and
		// quantity 5 give MultipleUsersPluralItem with {COUNT}=2 (the senders besides the lead),
		// {COUNT2}=5 and the plural name. One sender with quantity 4 gives SingleUserPluralItem
		// with {COUNT}=4.
		if (giftGroup.SizeOfGroup > 1) 
		{
			replacementStrings ["{COUNT}"] = (giftGroup.SizeOfGroup - 1).ToString();

			if (giftGroup.Quantity == 1) 
			{
				descriptionTextKey = "MessageCellDescriptionTextMultipleUsersSingularItem";
				replacementStrings ["{ITEM_NAME}"] = giftDescription.NameSingular ();
			}
			else 
			{
				descriptionTextKey = "MessageCellDescriptionTextMultipleUsersPluralItem";
				replacementStrings ["{ITEM_NAME}"] = giftDescription.NamePlural ();
				replacementStrings ["{COUNT2}"] = giftGroup.Quantity.ToString ();
			}
		}
		else if (giftGroup.Quantity == 1)
		{
			descriptionTextKey = "MessageCellDescriptionTextSingleUserSingularItem";
			replacementStrings ["{ITEM_NAME}"] = giftDescription.NameSingular ();
		}
		else
		{
			descriptionTextKey = "MessageCellDescriptionTextSingleUserPluralItem";
			replacementStrings ["{ITEM_NAME}"] = giftDescription.NamePlural ();
			replacementStrings ["{COUNT}"] = giftGroup.Quantity.ToString ();
		}

		localizer.UpdateTextWithLocalizedString(this.descriptionText, descriptionTextKey, replacementStrings);
	}

	public void SetLivesFull(GiftGroup giftGroup)
	{
		this._item = giftGroup;
		// The cell is marked unusable, so a click only plays the failure sound. The description is
		// a fixed text with no replacements.
		this._isUseable = false;

		GiftDescription giftDescription = GiftItems.FromKey (giftGroup.GiftKey);

		ShowItemRow ();
		this.iconImage.sprite = giftDescription.SupplementalSprite;

		this.countText.enabled = true;
		App.Instance.Localizer.UpdateTextWithString (this.countText, giftGroup.Quantity.ToString());

		this.friendPicture.LoadImage(giftGroup.LeadUid);

		App.Instance.Localizer.UpdateTextWithLocalizedString(this.descriptionText, "MessageCellDescriptionTextFullInventory", null);
	}

	public void SetRequestObject(RequestObject requestObject)
	{
		this._item = requestObject;
		this._isUseable = true;

		GiftDescription giftDescription = GiftItems.FromKey (requestObject.GiftKey);

		// Only the description text is written here, so it is shown and the charm text hidden.
		ShowItemRow ();
		// The reply dialog shows the charms that came with the request.
		charmMessage = string.IsNullOrEmpty (requestObject.CharmMessage) ? new List<string> () : new List<string> (requestObject.CharmMessage.Split (','));

		// ShowItemRow has already run, so for a charm request only the icon is hidden again here.
		if (giftDescription == GiftItems.CharmMessage)
		{
			this.iconImage.gameObject.SetActive (false);

			if (this.replyButton != null) 
			{
				this.replyButton.SetActive (true);
			}
		}
		else
		{
			this.iconImage.sprite = giftDescription.SupplementalSprite;
			if (this.replyButton != null) 
			{
				this.replyButton.SetActive (false);
			}
		}

		this.countText.enabled = false;

		this.friendPicture.LoadImage(requestObject.Uid);

		ISocial facebook = SocialFactory.GetSocialNetworkManager (SocialNetwork.Facebook);
		SocialProfile? friend = facebook.GetProfile (requestObject.Uid);

		Dictionary<string, string> replacementStrings = new Dictionary<string, string>();

        ILocalizer localizer = App.Instance.Localizer;

        replacementStrings["{PLAYER_NAME}"] = friend.HasValue ? friend.Value.firstName : localizer.GetLocalizedString("UnknownUserName");
		replacementStrings ["{ITEM_NAME}"] = giftDescription.NameSingular ();

		// Requests always use the singular item name in the send-gift template.
		localizer.UpdateTextWithLocalizedString(this.descriptionText, "MessageCellDescriptionTextSendGift", replacementStrings);
	}
    
    public void SetSuggestionObject(RequestsPage.SuggestionObject suggestionObject)
    {
		this._item = suggestionObject;
		this._isUseable = true;

		GiftDescription giftDescription = GiftItems.FromKey (suggestionObject.GiftKey);

		ShowItemRow ();
		this.iconImage.sprite = giftDescription.SupplementalSprite;

		this.countText.enabled = false;

		this.friendPicture.LoadImage(suggestionObject.Uid);

		ISocial facebook = SocialFactory.GetSocialNetworkManager (SocialNetwork.Facebook);
		SocialProfile? friend = facebook.GetProfile (suggestionObject.Uid);
        Dictionary<string, string> replacementStrings = new Dictionary<string, string>();

        ILocalizer localizer = App.Instance.Localizer;
        replacementStrings["{PLAYER_NAME}"] = friend.HasValue ? friend.Value.firstName : localizer.GetLocalizedString("UnknownUserName");
        replacementStrings["{ITEM_NAME}"] = giftDescription.NameSingular();

        localizer.UpdateTextWithLocalizedString(this.descriptionText, "MessageCellDescriptionTextSendGiftSuggestion", replacementStrings);
    }

	/// <summary>
	/// A reused cell may have shown a charm message: the item icon and description come back and
	/// the charm text is hidden.
	/// </summary>
	private void ShowItemRow()
	{
		this.iconImage.gameObject.SetActive (true);
		this.descriptionText.gameObject.SetActive (true);
		this.charmMessageDescriptionText.gameObject.SetActive (false);
	}

	public void OnClicked()
	{
		// An unusable cell only plays the failure sound.
		if (this.isUseable) 
		{
            // Gifts and gift groups are marked read, then the acceptance event, the analytics
            // report and the accept sound follow. Any other item type, including none, opens
            // nothing in this branch.
            if (this.item is GiftObject || this.item is GiftGroup)
            {
                if (this.item is GiftObject)
                {
                    GiftGroupUtils.MarkGiftAsRead((GiftObject)this.item);
                }
                else if (this.item is GiftGroup)
                {
                    GiftGroupUtils.MarkGiftGroupAsRead((GiftGroup)this.item);
                }

                App.Instance.EventManager.SendEvent<Bejeweled.Events.SocialGiftsAccepted>();
                CopernicusObject.instance.ReportUIBehavior(SourceNames.LiveHub, "Gift", string.Empty, "Accept");
                App.SoundManager.PlaySoundEvent("Play_UI_Button_MessageCenter_Accept", this.gameObject);
            }
            else if (this.item is RequestObject || this.item is RequestsPage.SuggestionObject)
            {
                string friendUid    = null;
                string giftKey      = null;

                RequestObject requestObject = this.item as RequestObject;

                if (requestObject != null)
                {
                    friendUid   = requestObject.Uid;
                    giftKey     = requestObject.GiftKey;
                }
                else
                {
                    // Reached only when the item is a SuggestionObject, because the outer
                    // condition admits just these two types.
                    RequestsPage.SuggestionObject suggestionObject = this.item as RequestsPage.SuggestionObject;

                    friendUid   = suggestionObject.Uid;
                    giftKey     = suggestionObject.GiftKey;
                }

                GameObject dialogGameObject = DialogManager.Instance.ShowDialog(this.giftMessagePrefab);

                GiftMessageDialog dialog = dialogGameObject.GetComponent<GiftMessageDialog>();
                dialog.Initialize( friendUid, giftKey, SourceNames.LiveHub, false);
            }
		}
		else
		{
			App.SoundManager.PlaySoundEvent("Play_UI_Button_MessageCenter_AcceptFailed", this.gameObject);
		}
	}

    /// <summary>
    /// Only a GiftObject or a RequestObject yields a friend id. Groups, suggestions and an empty
    /// cell open no dialog.
    /// </summary>
    public void OnReplyClicked()
    {
        string friendUid = null;

        GiftObject giftObject = this.item as GiftObject;

        if (giftObject != null)
        {
            friendUid = giftObject.Uid;
        }
        else
        {
            RequestObject requestObject = this.item as RequestObject;

            if (requestObject != null)
            {
                friendUid = requestObject.Uid;
            }
        }

        if(!string.IsNullOrEmpty(friendUid))
        {
            GameObject dialogGameObject = DialogManager.Instance.ShowDialog(charmMessagePrefab);
            GiftMessageDialog dialog = dialogGameObject.GetComponent<GiftMessageDialog>();
            // OnClicked is the dialog's callback, so whatever the dialog invokes runs this cell's
            // accept logic for its current item.
            dialog.Initialize(friendUid, "CharmMessageReply", charmMessage: true, callback: OnClicked);
            dialog.SetFriendCharmMessage(charmMessage);
        }
    }

    #endregion
}
