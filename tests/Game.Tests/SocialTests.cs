/*
 * Integration tests for social gifting, driven through the Facebook manager's test hooks and
 * prefabs built with SceneBuilder. The constructor resets the engine loop, skips charm downloads,
 * starts the app, adds a dialog manager and seeds three friends, f1 Ann, f2 Bob and f3 Cid; the
 * expected texts rely on those names. Request builds app requests whose data is a JSON payload of
 * type, key and optional charms. LogIn queues requests on the network side, runs a frame and then
 * logs in. The helpers wire private fields by name through Set and read them back through Get, and
 * tests move time forward with EngineLoop.Frame and Run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bejeweled;
using Bejeweled.Content;
using Bejeweled.Events;
using Bejeweled.impl;
using Bejeweled.Notifications;
using Bejeweled.Persistence;
using Bejeweled.UI;
using Lanronix.Facebook;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Social gifting: incoming requests, sending, the message views, gift of the day, the live hub and friends.</summary>
    public class SocialTests
    {
        /// <summary>
        /// The concrete manager exposes the hooks the tests steer and inspect: AddFriend,
        /// AddAppRequest, Login, LastDialog, UntickNextRecipient, CancelNextDialog,
        /// PendingAppRequestCount and InvitesSent.
        /// </summary>
        private readonly SocialFacebookManager facebook;

        public SocialTests()
        {
            EngineLoop.Reset();
            CharmWidget.SkipDownloadingCharms();
            SceneBuilder.StartApp();
            SceneBuilder.Add<DialogManager>("Dialogs");
            facebook = (SocialFacebookManager)SocialFactory.GetSocialNetworkManager(SocialNetwork.Facebook);
            facebook.AddFriend("f1", "Ann");
            facebook.AddFriend("f2", "Bob");
            facebook.AddFriend("f3", "Cid");
        }

        private static FacebookRequestManager Requests
        {
            get { return FacebookRequestManager.instance; }
        }

        /// <summary>
        /// daysAgo moves sentTime back from now, so a test can make a request old enough to be
        /// dropped. Every request uses the same objectID.
        /// </summary>
        private static AppRequestData Request(string id, string from, string type, string key, double daysAgo = 0, string charms = null)
        {
            var payload = new Dictionary<string, string> { { "type", type }, { "key", key } };
            // The charms key is written only when given, so a plain gift carries just type and
            // key, matching the payload strings expected later.
            if (charms != null)
            {
                payload["charms"] = charms;
            }
            return new AppRequestData { requestId = id, networkId = from, sentTime = DateTime.UtcNow.AddDays(-daysAgo), objectID = "og", data = Json.Serialize(payload) };
        }

        /// <summary>The request manager starts, then the player logs in and the network delivers the requests.</summary>
        private void LogIn(params AppRequestData[] requests)
        {
            foreach (AppRequestData request in requests)
            {
                facebook.AddAppRequest(request);
            }
            Assert.NotNull(Requests);
            // This frame runs before Login, so the request manager is already running when the
            // queued requests are delivered.
            EngineLoop.Frame();
            facebook.Login();
        }

        /// <summary>
        /// Created inactive and with no parent, so it acts as a template that ShowDialog or
        /// instantiation copies, not as a live object in the scene.
        /// </summary>
        private static T Prefab<T>(string name) where T : Component
        {
            return SceneBuilder.Add<T>(name, null, false);
        }

        private static Transform Child(string name, Component parent)
        {
            return SceneBuilder.Child(name, parent).transform;
        }

        private static TextMeshProUGUI Text(string name, Component parent)
        {
            return SceneBuilder.Add<TextMeshProUGUI>(name, parent);
        }

        private static string TextOf(object owner, string field)
        {
            // The cast throws if the named field does not hold a TMP_Text.
            return ((TMP_Text)owner.Get(field)).text;
        }

        private static FriendPicture Picture(string name, Component parent, bool active = true)
        {
            RawImage image = SceneBuilder.Add<RawImage>(name, parent, active);
            // The FriendPicture's picture field points at the RawImage on the same object. Tests
            // later read that texture's name, which matches the friend's uid.
            return image.gameObject.AddComponent<FriendPicture>().Set("picture", image);
        }

        private static GameObject CharmPrefab()
        {
            CharmWidget widget = SceneBuilder.Add<CharmWidget>("Charm");
            widget.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(50f, 50f);
            return widget.gameObject;
        }

        /// <summary>The gift dialog prefab with its charm keyboard (only the input field is used before it closes).</summary>
        private static GameObject GiftDialogPrefab(GameObject charm)
        {
            CharmKeyboard keyboard = Prefab<CharmKeyboard>("CharmKeyboard");
            keyboard.inputField = SceneBuilder.Add<CharmInputField>("Input", keyboard);
            // The input field shows at most three charms at a time.
            keyboard.inputField.maxCharmsDisplayed = 3;
            keyboard.inputField.displayGrid = SceneBuilder.Add<HorizontalLayoutGroup>("Display", keyboard.inputField);
            keyboard.inputField.charmPrefab = charm;
            GiftMessageDialog dialog = Prefab<GiftMessageDialog>("GiftMessageDialog");
            // Set works by field name, so each string must match a private field of
            // GiftMessageDialog. The same charm prefab serves the dialog and its keyboard.
            return dialog.Set("charmPrefab", charm).Set("keyboardPrefab", keyboard.gameObject)
                .Set("charmMessageContainer", Child("Message", dialog)).Set("friendCharmMessageContainer", Child("FriendMessage", dialog))
                .Set("sendButton", SceneBuilder.Add<Button>("Send", dialog)).Set("buttonText", Text("ButtonText", dialog))
                .Set("sendingText", Text("SendingText", dialog)).Set("recipientText", Text("Recipient", dialog)).Set("senderText", Text("Sender", dialog))
                .Set("emptyMessageText", Child("Empty", dialog).gameObject).Set("giftIcon", SceneBuilder.Add<Image>("GiftIcon", dialog))
                .Set("friendPicture", Picture("Picture", dialog)).gameObject;
        }

        private static T TopDialog<T>() where T : Component
        {
            Transform dialogs = DialogManager.Instance.transform;
            // The newest dialog is the last child of the DialogManager. GetComponent returns null
            // if that dialog is not a T.
            return dialogs.GetChild(dialogs.childCount - 1).GetComponent<T>();
        }

        /// <summary>Types the charms on the dialog's keyboard and closes it.</summary>
        private static void TypeMessage(GiftMessageDialog dialog, params string[] charms)
        {
            // Clicking the message box opens the keyboard as the top dialog. Closing it hands the
            // displayed charms back to the gift dialog, as the charm count checked after
            // TypeMessage shows.
            dialog.OnClickMessageBox();
            CharmKeyboard keyboard = TopDialog<CharmKeyboard>();
            keyboard.inputField.SetDisplayedCharms(charms.ToList());
            keyboard.OnCloseClick();
        }

        [Fact]
        public void IncomingRequestsBecomePendingRequestsAndGifts()
        {
            bool loaded = false;
            Requests.OnDataLoaded += () => loaded = true;
            AppRequestData malformed = Request("x", "f2", "gift", "life");
            // This data is not valid JSON, and the test expects it to be skipped without stopping
            // the other requests from loading.
            malformed.data = "{not json";

            LogIn(Request("r1", "f1", "request", "life"), Request("r2", "f1", "request", "life"), Request("r3", "f2", "request", "life"),
                Request("g1", "f1", "gift", "gift_coins", charms: "heart,star"), Request("g2", "f1", "gift", "gift_coins"),
                Request("g3", "f2", "gift", "life", daysAgo: 8), malformed);

            Assert.True(loaded);
            // r1 and r2 both come from f1 and only r2 remains, so a sender keeps one pending
            // request, the later one. Gifts are not merged: g1 and g2 from f1 both stay, while g3,
            // sent 8 days ago, and the malformed entry are dropped.
            Assert.Equal(new[] { "r2", "r3" }, Requests.GetAllPendingRequests().Select(r => r.RequestId));
            Assert.Equal(new[] { "g1", "g2" }, Requests.GetAllPendingGifts().Select(g => g.RequestId));
            // The charms string is split on commas into the message list.
            Assert.Equal(new[] { "heart", "star" }, Requests.GetAllPendingGifts()[0].GetCharmMessage());
            // Every delivered request was taken off the network side, including the ones that were
            // dropped.
            Assert.Equal(0, facebook.PendingAppRequestCount);
        }

        [Fact]
        public void SendingRecordsTheGiftAndQueuesTheNextSend()
        {
            LogIn(Request("r1", "f1", "request", "gift_coins"));
            var sent = new List<string>();
            var completed = new List<string>();
            Requests.OnRequestSent += (ok, error, description) => sent.Add(ok + " " + error);
            Requests.OnRequestCompleted += (type, ids) => completed.Add(type + " " + string.Join(",", ids));

            // The next dialog drops f2 from the recipients, as if the player unticked them, so
            // only f1 is actually sent to.
            facebook.UntickNextRecipient = "f2";
            Requests.SendGiftRequest("t", "m", GiftItems.FromKey("gift_coins"), new[] { "f1", "f2" }, RequestType.Gift, "heart");
            // Sends are queued: LastDialog still shows the first send's recipients until a frame
            // completes it.
            Requests.SendGiftRequest("t", "m", GiftItems.Life, new[] { "f3" }, RequestType.Ask, null);
            Assert.Equal(new[] { "f1", "f2" }, facebook.LastDialog.Recipients);
            Assert.Equal("{\"type\":\"gift\",\"key\":\"gift_coins\",\"charms\":\"heart\"}", facebook.LastDialog.Data);

            // This frame completes the first send. It fires one sent event and one completed event
            // for f1 only, answers r1 (f1's request for the same key), counts one message sent and
            // one tracked send of gift_coins, and then opens the queued Ask dialog for f3.
            EngineLoop.Frame();
            Assert.Equal(new[] { "True None" }, sent);
            Assert.Equal(new[] { "Gift f1" }, completed);
            Assert.Empty(Requests.GetAllPendingRequests());
            Assert.Equal(1, PlayerProfileData.Get(PlayerProfileData.Current.Counters, "messages_sent"));
            Assert.Equal(1, SocialTrackedData.instance.sentRequests.Single(r => r.giftKey == "gift_coins").count);
            Assert.Equal(new[] { "f3" }, facebook.LastDialog.Recipients);
            // f2 was unticked, so it has no limit against it. f1 is now at its gift_coins limit
            // and is the only id reported.
            Assert.Null(Requests.CheckRestrictions(GiftItems.FromKey("gift_coins"), new[] { "f2" }, RequestType.Gift));
            Assert.Equal(new[] { "f1" }, Requests.CheckRestrictions(GiftItems.FromKey("gift_coins"), new[] { "f1", "f3" }, RequestType.Gift).FbIdsWithErrors);

            EngineLoop.Frame();
            // After the Ask to f3 completes, asking five friends reports f3, who was just asked,
            // and a totalExceedAmount of 1. waitInSeconds is at least one second and at most a
            // day.
            ErrorDescription error = Requests.CheckRestrictions(GiftItems.Life, new[] { "f3", "a", "b", "c", "d" }, RequestType.Ask);
            Assert.Equal(1, error.totalExceedAmount);
            Assert.Equal(new[] { "f3" }, error.FbIdsWithErrors);
            Assert.InRange(error.waitInSeconds, 1, 24 * 3600);
        }

        [Fact]
        public void MessageCenterShowsGiftsOnlyWhenLoggedIn()
        {
            GameObject notConnected = new GameObject("NotConnected");
            GiftsPage giftsPage = SceneBuilder.Add<GiftsPage>("Gifts");
            giftsPage.visualGameObject = new GameObject("GiftsVisual");
            SceneBuilder.Add<MessageCenter>("MessageCenter").Set("notConnectedGameObject", notConnected).Set("giftsPage", giftsPage);

            EngineLoop.Frame();
            // Before login the not-connected object is shown and the gifts visual is hidden.
            Assert.True(notConnected.activeSelf);
            Assert.False(giftsPage.visualGameObject.activeSelf);

            // The view changes as soon as Login is called, with no frame needed, so the message
            // center reacts to the login itself.
            facebook.Login();
            Assert.False(notConnected.activeSelf);
            Assert.True(giftsPage.visualGameObject.activeSelf);
        }

        [Fact]
        public void GiftOfTheDayShowsTodaysGiftUntilItIsSent()
        {
            GiftOfTheDayWidget widget = SceneBuilder.Add<GiftOfTheDayWidget>("GiftOfTheDay");
            widget.giftIcon = SceneBuilder.Add<Image>("Icon", widget);
            widget.giftCompletedObject = new GameObject("Completed");
            LogIn();

            widget.SetUID("f1");
            // Today's gift key comes from SocialTrackedData for this uid, drawn from the manager's
            // key list.
            string today = SocialTrackedData.instance.GetGiftOfTheDay("f1", GiftOfTheDayManager.instance.giftKeys);
            Assert.Contains(today, GiftOfTheDayManager.instance.giftKeys);
            Assert.True(widget.giftIcon.enabled);
            Assert.Same(GiftItems.FromKey(today).SupplementalSprite, widget.giftIcon.sprite);
            Assert.False(widget.giftCompletedObject.activeSelf);

            // Once today's gift is sent, the next frame hides the icon and shows the completed
            // object.
            GiftingManager.instance.Gift(today, "f1", null, SourceNames.Map);
            EngineLoop.Frame();
            Assert.False(widget.giftIcon.enabled);
            Assert.True(widget.giftCompletedObject.activeSelf);
        }

        [Fact]
        public void LiveHubOpensAtTheFirstBadgeAndSwitchesPages()
        {
            LiveHub hubPrefab = Prefab<LiveHub>("LiveHub");
            var pages = new LiveHubPage[3];
            var navs = new LiveHubNavButton[3];
            for (int i = 0; i < 3; i++)
            {
                pages[i] = SceneBuilder.Add<LiveHubPage>("Page" + i, hubPrefab);
                pages[i].Set("content", SceneBuilder.Add<Button>("Content", pages[i]).gameObject).Set("hideOnClose", new GameObject[0]);
                Animator animator = SceneBuilder.Add<Animator>("Nav" + i, hubPrefab);
                // Each nav button drives an Animator on its own object; the hub switches pages
                // through these buttons.
                navs[i] = animator.gameObject.AddComponent<LiveHubNavButton>().Set("animator", animator);
            }
            hubPrefab.Set("pages", pages).Set("navButtons", navs).Set("scrollRect", SceneBuilder.Add<ScrollRect>("Scroll", hubPrefab));
            SceneBuilder.Add<Hud>("Hud");

            Button button = SceneBuilder.Add<Button>("LiveHubButton", null, false);
            LiveHubWidget widget = button.gameObject.AddComponent<LiveHubWidget>().Set("button", button).Set("liveHubPrefab", hubPrefab.gameObject);
            button.gameObject.AddComponent<PendingGiftsBadgeChecker>();
            button.gameObject.AddComponent<PendingRequestsBadgeChecker>();
            GameObject badge = new GameObject("Badge");
            button.gameObject.AddComponent<LiveHubBadgeController>().Set("badge", badge);
            // The button is built inactive and turned on only after all its components and fields
            // are set.
            button.gameObject.SetActive(true);
            // With nothing pending yet, the badge starts hidden.
            Assert.False(badge.activeSelf);

            // A single pending request is enough to show the badge.
            LogIn(Request("r1", "f1", "request", "life"));
            Assert.True(badge.activeSelf);
            button.onClick.Invoke();
            LiveHub hub = (LiveHub)widget.Get("liveHub");
            EngineLoop.Frame();
            pages = (LiveHubPage[])hub.Get("pages");
            // With one pending request the hub opens on page 1. The scroll position is the page
            // index divided by the last index: 1 / 2 = 0.5.
            Assert.Equal(new[] { false, true, false }, pages.Select(p => p.ActiveInHub));
            Assert.Equal(0.5f, ((ScrollRect)hub.Get("scrollRect")).horizontalNormalizedPosition);

            // The override makes the next open use page 2. Clicking again reuses the same hub and
            // scrolls to 2 / 2 = 1.
            widget.SetFueOverrideIndex(2);
            button.onClick.Invoke();
            EngineLoop.Run(0.5f);
            Assert.Same(hub, widget.Get("liveHub"));
            Assert.Equal(new[] { false, false, true }, pages.Select(p => p.ActiveInHub));
            Assert.Equal(1f, ((ScrollRect)hub.Get("scrollRect")).horizontalNormalizedPosition);

            ((LiveHubNavButton[])hub.Get("navButtons"))[0].OnClick();
            // Clicking nav button 0 switches straight to page 0.
            Assert.True(pages[0].ActiveInHub);

            widget.Close();
            EngineLoop.Frame();
            // Unity's overloaded equality treats a destroyed object as equal to null, so this
            // checks that Close destroyed the hub after a frame. The widget also drops its
            // reference.
            Assert.True(hub == null);
            Assert.Null(widget.Get("liveHub"));

            LiveHubNavButtonLocker locker = SceneBuilder.Add<LiveHubNavButtonLocker>("SocialTab");
            locker.gameObject.AddComponent<FeatureUnlockLockChecker>().Set("featureUnlockKey", ConstellationUnlockables.SocialFeatureUnlock.Key());
            locker.Set("unlockedButton", Child("Unlocked", locker).gameObject).Set("lockedButton", Child("Locked", locker).gameObject);
            EngineLoop.Frame();
            // The locker shows its locked button while the social feature key is not unlocked.
            Assert.True(((GameObject)locker.Get("lockedButton")).activeSelf);
            Assert.False(((GameObject)locker.Get("unlockedButton")).activeSelf);

            // Sending f1 the life they asked for answers r1, and with nothing pending the badge
            // goes off after a frame.
            GiftingManager.instance.Gift("life", "f1", null, SourceNames.LiveHub);
            EngineLoop.Frame();
            Assert.False(badge.activeSelf);
        }

        [Fact]
        public void FriendsOnANodeStackExpandAndOpenAProfile()
        {
            FriendPicture picture = Picture("Picture", null, false);
            FriendsExpandedList listPrefab = Prefab<FriendsExpandedList>("List");
            listPrefab.Set("friendPicturePrefab", picture.gameObject).Set("pictureContainer", listPrefab.transform);
            GameObject profilePrefab = Prefab<ProfileDialog>("Profile").gameObject;
            FriendsOnNode node = SceneBuilder.Add<FriendsOnNode>("Node").Set("playerPicturePrefab", picture.gameObject).Set("friendPicturePrefab", picture.gameObject)
                .Set("expandedListPrefab", listPrefab.gameObject).Set("playerProfileDialogPrefab", profilePrefab).Set("friendProfileDialogPrefab", profilePrefab);
            LogIn();

            // The player and two friends are added, yet only the player and f1 get pictures on the
            // stack.
            node.AddPlayer(facebook.LocalProfile.uid);
            node.AddFriend("f1");
            node.AddFriend("f2");
            node.Refresh();
            EngineLoop.Frame();
            // Texture names match the uids, which confirms that each picture loaded the right
            // profile.
            Assert.Equal(new[] { facebook.LocalProfile.uid, "f1" }, node.Pictures.Select(p => ((RawImage)p.Get("picture")).texture.name));

            // Clicking a stacked picture swaps the stack for an expanded list with all three
            // entries.
            node.Pictures[1].OnClick();
            Assert.Empty(node.Pictures);
            FriendsExpandedList list = (FriendsExpandedList)node.Get("friendsList");
            Assert.Equal(3, list.transform.childCount);
            // Clicking an entry in the list collapses it back to the two stacked pictures without
            // opening a profile.
            list.transform.GetChild(2).GetComponent<FriendPicture>().OnClick();
            Assert.Equal(2, node.Pictures.Length);
            Assert.False(ProfileDialog.ProfileDialogIsOpen());

            node.Clear();
            node.AddFriend("f3");
            node.Refresh();
            // With a single friend on the node, a click opens the profile dialog instead.
            node.Pictures[0].OnClick();
            Assert.True(ProfileDialog.ProfileDialogIsOpen());

            SceneBuilder.Add<InviteFriendsButton>("Invite").HandleClick();
            // Clicking the invite button sends exactly one invite.
            Assert.Equal(1, facebook.InvitesSent);
        }

        private static MessageCell[] Rows<T>(LiveHub hub) where T : Component
        {
            // Single throws unless the hub contains exactly one component of type T.
            return hub.GetComponentsInChildren<T>().Single().GetComponentsInChildren<MessageCell>();
        }

        [Fact]
        public void LiveHubPagesListThePendingGiftsAndRequestsAndTheirRowsAnswerClicks()
        {
            var accepted = new List<SocialGiftsAccepted>();
            App.Instance.EventManager.RegisterListenerForEvent<SocialGiftsAccepted>(accepted.Add);
            GameObject charm = CharmPrefab();
            GameObject dialog = GiftDialogPrefab(charm);
            MessageCell cell = SceneBuilder.Add<MessageCell>("Cell");
            // One cell prefab serves both pages, and the same dialog prefab serves the gift reply
            // and the charm message.
            cell.Set("iconImage", SceneBuilder.Add<Image>("Icon", cell)).Set("countText", Text("Count", cell)).Set("descriptionText", Text("Description", cell))
                .Set("charmMessageDescriptionText", Text("CharmDescription", cell)).Set("friendPicture", Picture("Picture", cell))
                .Set("replyButton", Child("Reply", cell).gameObject).Set("charmPrefab", charm).Set("charmMessageContainer", Child("Charms", cell))
                .Set("giftMessagePrefab", dialog).Set("charmMessagePrefab", dialog);
            LiveHub hubPrefab = Prefab<LiveHub>("LiveHub");
            var pages = new LiveHubPage[2];
            for (int i = 0; i < 2; i++)
            {
                pages[i] = SceneBuilder.Add<LiveHubPage>("Page" + i, hubPrefab);
                pages[i].Set("content", Child("Content", pages[i]).gameObject).Set("hideOnClose", new GameObject[0]);
            }
            GiftsPage gifts = SceneBuilder.Add<GiftsPage>("Gifts", pages[0].transform.GetChild(0));
            gifts.Set("messageCellPrefab", cell.gameObject).Set("rowsContainer", gifts.transform);
            RequestsPage requests = SceneBuilder.Add<RequestsPage>("Requests", pages[1].transform.GetChild(0));
            requests.Set("messageCellPrefab", cell.gameObject).Set("rowsContainer", requests.transform);
            hubPrefab.Set("pages", pages).Set("navButtons", new LiveHubNavButton[0]).Set("scrollRect", SceneBuilder.Add<ScrollRect>("Scroll", hubPrefab));
            LiveHub hub = DialogManager.Instance.ShowDialog(hubPrefab.gameObject).GetComponent<LiveHub>();
            EngineLoop.Frame();
            // The hub gets two frames to build its pages before the first check, which shows that
            // gifts is empty before login.
            EngineLoop.Frame();
            Assert.Empty(Rows<GiftsPage>(hub));

            // Three coin gifts from Ann and Bob, two charm messages and one request for a life.
            LogIn(Request("g1", "f1", "gift", "gift_coins"), Request("g2", "f2", "gift", "gift_coins"), Request("g3", "f2", "gift", "gift_coins"),
                Request("m1", "f2", "gift", "charm_message", charms: "Ruby,Sapphire"), Request("m2", "f3", "gift", "charm_message", charms: "Ruby"),
                Request("r1", "f3", "request", "life"));
            EngineLoop.Frame();
            MessageCell[] rows = Rows<GiftsPage>(hub);
            // The three coin gifts share one row. Ann, the first sender, is named, and "1 others"
            // counts Bob once even though he sent two bags, while the count shows all 3 bags.
            Assert.Equal("Ann and 1 others sent you 3 coin bags", TextOf(rows[0], "descriptionText"));
            Assert.Equal("3", TextOf(rows[0], "countText"));
            Assert.Equal(new[] { "Bob sent you a message", "Cid sent you a message" }, rows.Skip(1).Select(r => TextOf(r, "charmMessageDescriptionText")));
            // Each charm message gets its own row, with one child per charm: 2 for Ruby,Sapphire
            // and 1 for Ruby.
            Assert.Equal(new[] { 2, 1 }, rows.Skip(1).Select(r => ((Transform)r.Get("charmMessageContainer")).childCount));
            MessageCell request = Rows<RequestsPage>(hub).Single();
            Assert.Equal("Cid asks for a life", TextOf(request, "descriptionText"));

            // Accepting the grouped row adds all three bags, 150 coins in total, in a single
            // SocialGiftsAccepted event. After that only the two charm messages remain.
            rows[0].OnClicked();
            EngineLoop.Frame();
            Assert.Equal(150, App.LocalPlayer.Profile.GetInventory().QuantityInInventory(InventoryItems.Coins));
            Assert.Single(accepted);
            rows = Rows<GiftsPage>(hub);
            Assert.Equal(new[] { "m1", "m2" }, rows.Select(r => ((GiftObject)r.item).RequestId));

            // Replying to Bob's message opens a gift dialog addressed to him that shows his two
            // charms.
            rows[0].OnReplyClicked();
            GiftMessageDialog reply = TopDialog<GiftMessageDialog>();
            Assert.Equal("Bob", TextOf(reply, "recipientText"));
            Assert.Equal(2, ((Transform)reply.Get("friendCharmMessageContainer")).childCount);

            // A reused cell: a charm request after a charm gift, then a plain gift.
            MessageCell reused = rows[1];
            Func<bool[]> shown = () => new[] { "iconImage", "descriptionText", "charmMessageDescriptionText" }.Select(f => ((Component)reused.Get(f)).gameObject.activeSelf).ToArray();
            // A charm-message request shows only the description. Its reply opens a dialog with no
            // friend charms, so nothing is left over from the previous charm gift.
            reused.SetRequestObject(new RequestObject { Uid = "f1", GiftKey = "charm_message" });
            Assert.Equal(new[] { false, true, false }, shown());
            reused.OnReplyClicked();
            Assert.Equal(0, ((Transform)TopDialog<GiftMessageDialog>().Get("friendCharmMessageContainer")).childCount);
            // Reused for a plain gift, the cell shows its icon again, and after a frame the old
            // charm widgets are gone.
            reused.SetGiftObject(new GiftObject { Uid = "f1", GiftKey = "gift_coins" });
            EngineLoop.Frame();
            Assert.Equal(new[] { true, true, false }, shown());
            Assert.Equal(0, ((Transform)reused.Get("charmMessageContainer")).childCount);

            request.OnClicked();
            GiftMessageDialog sendBack = TopDialog<GiftMessageDialog>();
            // Clicking a request opens a send-back dialog to its sender. Sending and then running
            // a frame removes the request row.
            Assert.Equal("To: Cid", TextOf(sendBack, "recipientText"));
            sendBack.OnClickSendMessageButton();
            EngineLoop.Frame();
            Assert.Empty(Rows<RequestsPage>(hub));
        }

        [Fact]
        public void GiftDialogSendsTheTypedCharmMessageButNotAnEmptyCharmOnlyMessage()
        {
            LogIn();
            var used = new List<PlayerUsedCharms>();
            App.Instance.EventManager.RegisterListenerForEvent<PlayerUsedCharms>(used.Add);
            GameObject prefab = GiftDialogPrefab(CharmPrefab());

            GiftMessageDialog gift = DialogManager.Instance.ShowDialog(prefab).GetComponent<GiftMessageDialog>();
            // This overload takes a gift key. The false flag and the LiveHub call below, which has
            // no key and passes true, separate a gift from a charm-only message.
            gift.Initialize("f1", "gift_coins", SourceNames.Map, false);
            Assert.Equal("To: Ann", TextOf(gift, "recipientText"));
            Assert.Equal("From: Player", TextOf(gift, "senderText"));
            Assert.Same(GiftItems.FromKey("gift_coins").SupplementalSprite, ((Image)gift.Get("giftIcon")).sprite);
            TypeMessage(gift, "Ruby", "Sapphire");
            Assert.Equal(2, ((Transform)gift.Get("charmMessageContainer")).childCount);
            // Sending writes the charms into the payload joined by commas, raises one
            // PlayerUsedCharms event of type GiftWithMessage, and records the source as the first
            // analytics field.
            gift.OnClickSendMessageButton();

            Assert.Equal(new[] { "f1" }, facebook.LastDialog.Recipients);
            Assert.Equal("{\"type\":\"gift\",\"key\":\"gift_coins\",\"charms\":\"Ruby,Sapphire\"}", facebook.LastDialog.Data);
            Assert.Equal(PlayerUsedCharms.Type.GiftWithMessage, used[0].type);
            Assert.Equal(PlayerUsedCharms.SubType.Used, used[0].subType);
            Assert.Equal(new[] { "Ruby", "Sapphire" }, used[0].charms);
            Assert.Equal(SourceNames.Map, CopernicusObject.instance.LastUIBehavior[0]);

            EngineLoop.Frame();
            GiftMessageDialog message = DialogManager.Instance.ShowDialog(prefab).GetComponent<GiftMessageDialog>();
            message.Initialize("f2", SourceNames.LiveHub, true);
            Button send = (Button)message.Get("sendButton");
            // A charm-only message cannot be sent while it is empty; typing one charm enables the
            // send button.
            Assert.False(send.interactable);
            TypeMessage(message, "Ruby");
            Assert.True(send.interactable);
            message.OnClickSendMessageButton();
            // A charm-only message goes out under the charm_message key and is reported as
            // CharmsMessageOnly.
            Assert.Equal("{\"type\":\"gift\",\"key\":\"charm_message\",\"charms\":\"Ruby\"}", facebook.LastDialog.Data);
            Assert.Equal(PlayerUsedCharms.Type.CharmsMessageOnly, used[1].type);
        }

        [Fact]
        public void CharmsHubPageShowsTheLocalTagOnceLoggedInAndFillsEachInventoryInTurn()
        {
            // A local tag is recorded before login, so the hub can show it with no player ID.
            SocialTrackedData.instance.RecordNewCharmTag(new List<string> { "Ruby" });
            GameObject charm = CharmPrefab();
            CharmsHubPageContentController controller = Prefab<CharmsHubPageContentController>("CharmsHub");
            LiveHubPage page = SceneBuilder.Add<LiveHubPage>("Page", controller);
            CharmTagDisplay tag = SceneBuilder.Add<CharmTagDisplay>("Tag", controller);
            tag.charmGrid = SceneBuilder.Add<HorizontalLayoutGroup>("Grid", tag);
            tag.charmPrefab = charm;
            tag.editText = Child("EditText", tag).gameObject;
            var inventories = new CharmsInventory[2];
            for (int i = 0; i < 2; i++)
            {
                // Each inventory builds at most four charms per frame, so large inventories fill
                // over several frames.
                inventories[i] = SceneBuilder.Add<CharmsInventory>("Inventory" + i, controller)
                    .Set("container", SceneBuilder.Add<CharmsInventoryContainer>("Container", controller)).Set("charmPrefab", charm).Set("maxCharmsCreatedPerFrame", 4);
            }
            controller.Set("liveHubPage", page).Set("charmTag", tag).Set("inventories", inventories).gameObject.SetActive(true);
            Func<int, int> built = i => ((CharmsInventoryContainer)inventories[i].Get("container")).transform.childCount;

            EngineLoop.Frame();
            EngineLoop.Frame();
            Assert.Null(tag.Get("playerID"));
            Assert.Equal("Ruby", tag.charmGrid.transform.GetChild(0).GetComponent<CharmWidget>().CharmDesc.name);
            // After two frames the first inventory has started filling and the second has not, so
            // they are filled in turn, not together.
            Assert.True(built(0) > 0);
            Assert.Equal(0, built(1));
            EngineLoop.Run(1f);
            // After a second of frames the second inventory holds one widget per charm in the full
            // list.
            Assert.Equal(CharmList.instance.AllItems.Count, built(1));

            facebook.Login();
            controller.gameObject.SetActive(false);
            // Turning the controller off and on makes it read the now logged-in player's ID, while
            // the tag still shows Ruby.
            controller.gameObject.SetActive(true);
            EngineLoop.Frame();
            Assert.Equal(facebook.LocalProfile.uid, tag.Get("playerID"));
            Assert.Equal("Ruby", tag.charmGrid.transform.GetChild(0).GetComponent<CharmWidget>().CharmDesc.name);

            page.SetAsActive(true);
            page.SetAsActive(false);
            // Opening and then leaving the page hides the tag display.
            Assert.False(tag.gameObject.activeSelf);
        }

        [Fact]
        public void CancelledDialogTakesTheLimitsBackAndAllowsAskingForLivesAgain()
        {
            LogIn();
            var completed = new List<string>();
            Requests.OnRequestCompleted += (type, ids) => completed.Add(type + " " + string.Join(",", ids));
            // Asking for lives is turned off first, so the test can see the cancelled send turn it
            // back on.
            SocialTrackedData.instance.SetAskForLives(false);

            facebook.CancelNextDialog = true;
            Requests.SendGiftRequest("t", "m", GiftItems.Life, new[] { "f1" }, RequestType.Ask, null);
            // The limit applies as soon as the send starts, before the dialog completes.
            Assert.NotNull(Requests.CheckRestrictions(GiftItems.Life, new[] { "f1" }, RequestType.Ask));
            EngineLoop.Frame();

            // When the dialog is cancelled, the limit is lifted and asking for lives is allowed
            // again. The completed event still fires for f1.
            Assert.Null(Requests.CheckRestrictions(GiftItems.Life, new[] { "f1" }, RequestType.Ask));
            Assert.True(SocialTrackedData.instance.askForLives);
            Assert.Equal(new[] { "Ask f1" }, completed);
        }

        [Fact]
        public void TimeSpanLimitsOpenAgainOnceTheirPeriodIsOver()
        {
            LogIn();
            Requests.SendGiftRequest("t", "m", GiftItems.Life, new[] { "f1" }, RequestType.Gift, null);
            EngineLoop.Frame();
            Assert.NotNull(Requests.CheckRestrictions(GiftItems.Life, new[] { "f1" }, RequestType.Gift));

            // A resetTime of 0 puts the life restriction's period in the past, so f1 is allowed
            // again.
            Requests.GetTrackedData().GiftRestrictions["life"].resetTime = 0;
            Assert.Null(Requests.CheckRestrictions(GiftItems.Life, new[] { "f1" }, RequestType.Gift));
            Requests.SendGiftRequest("t", "m", GiftItems.Life, new[] { "f2" }, RequestType.Gift, null);
            EngineLoop.Frame();
            // Sending to f2 afterwards starts a new period that does not count f1's earlier send.
            Assert.Null(Requests.CheckRestrictions(GiftItems.Life, new[] { "f1" }, RequestType.Gift));
        }

        [Fact]
        public void PendingGiftsAndLimitsSurviveASaveAndLoad()
        {
            LogIn(Request("g1", "f1", "gift", "gift_coins", charms: "heart"));
            Requests.SendGiftRequest("t", "m", GiftItems.Life, new[] { "f1" }, RequestType.Gift, null);
            EngineLoop.Frame();

            // Clearing the cache forces RequestTrackedData to load from storage.
            GamePersistableManager.persistables.Clear();
            RequestTrackedData loaded = GamePersistableManager.GetPersistable<RequestTrackedData>(null);
            Assert.Equal("heart", loaded.PendingGifts["gift_coins"].Single().CharmMessage);
            // The loaded data keeps the gift's charm and the life limit: f1 is reported at the
            // limit and f2 is not.
            Assert.Equal(new[] { "f1" }, loaded.GiftRestrictions["life"].GetIdsAtLimit(RequestType.Gift, new[] { "f1", "f2" }, 1));
        }
    }
}
