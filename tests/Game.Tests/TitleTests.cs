/*
 * Drives the game's UI components through a scripted engine loop and checks what each screen shows
 * and where it sends the player: terms of service, title and home menu, level info and
 * point-of-loss dialogs, boosts, timers, positive thoughts, gift boxes and prefab choice. Each
 * test starts the app with StartApp, which also hooks level-scene loads to rebuild the dialog
 * root, HUD and board there. Parts are built as templates under an inactive prefab folder before
 * being shown. Time moves only through EngineLoop.Frame and EngineLoop.Run, so asserted durations
 * are exact windows. Raised events become strings in one ordered list, and Dispose fails a test if
 * any exception was logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Bejeweled;
using Bejeweled.Common;
using Bejeweled.Content;
using Bejeweled.Events;
using Bejeweled.Meta;
using Bejeweled.Meta.Proto.Constellations;
using Bejeweled.UI;
using Bejeweled.Ui;
using Bejeweled.View;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The terms of service, the title and home menu, the level dialogs and the in-level UI.</summary>
    public class TitleTests : IDisposable
    {
        /// <summary>
        /// Parent of every template the tests build; dialogs and widgets are created from these
        /// templates rather than shown directly.
        /// </summary>
        private readonly Transform prefabs;
        /// <summary>
        /// Strings written by the listeners StartApp registers, in arrival order. Tests compare
        /// whole sequences, so some clear it after entering a level to drop the earlier
        /// "LevelLoaded".
        /// </summary>
        private readonly List<string> events = new List<string>();
        /// <summary>
        /// Replaced by the level-scene handler on every level load, so after EnterLevel it points
        /// at the level scene's dialog root, not the first one.
        /// </summary>
        private DialogManager dialogs;
        /// <summary>
        /// Set only when a level scene loads, so it stays null in tests that never enter a level.
        /// </summary>
        private ViewBoard board;
        /// <summary>
        /// Read by the level-scene handler at load time, so a test must assign it before
        /// EnterLevel. Each entry becomes one cell in order, and null gives an empty cell.
        /// </summary>
        private string[] boardGems = { "Red" };

        public TitleTests()
        {
            // Clears engine state left by the previous test. xUnit makes a new instance per test,
            // so this runs before every test.
            EngineLoop.Reset();
            GameObject folder = new GameObject("Prefabs");
            // Inactive so the templates built under it stay inactive, and kept across scene loads
            // so they survive level and map changes.
            folder.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(folder);
            prefabs = folder.transform;
        }

        // No handler the engine called may have thrown.
        public void Dispose()
        {
            // xUnit calls Dispose after each test, so an exception logged by any handler the test
            // triggered fails that test even when its own asserts passed.
            Assert.DoesNotContain(Debug.Logs, log => log.Key == LogType.Exception);
        }

        #region Scene

        // The app, a scene with the dialog root, and the level scene the host builds: dialogs, HUD and the board.
        private void StartApp(string tunables = null)
        {
            // tunables is a JSON string of overrides, as in the point-of-loss tests that set
            // costPerExtraMove; null keeps the defaults.
            SceneBuilder.StartApp(tunables);
            // Dialog root for the first scene; the title and home tests open their dialogs here.
            dialogs = SceneBuilder.Add<DialogManager>("Dialogs");
            // The handler stays subscribed for the rest of the test, so every later level load,
            // including re-entering a level, builds a fresh set.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                // Map and title loads are skipped, because only the level scene needs the dialog
                // root, HUD and board.
                if (scene.name != SceneNavigator.LevelScene)
                {
                    return;
                }
                dialogs = SceneBuilder.Add<DialogManager>("Dialogs");
                // The HUD gets its own store template, which the point-of-loss store test opens
                // when the player lacks coins.
                SceneBuilder.Add<Hud>().Set("storeDialogPrefab", StorePrefab());
                board = SceneBuilder.Add<ViewBoard>("Board");
                // Adds the board's touch control, whose enabled state the positive-thought test
                // checks through BoardTouchControl.Instance.
                board.gameObject.AddComponent<BoardTouchControl>();
                foreach (string gem in boardGems)
                {
                    // Cells are added in boardGems order, so board.Cells() at index i holds
                    // boardGems[i].
                    SceneBuilder.Add<ViewCell>("Cell", board).Gem = gem;
                }
            };
            // Listeners format each event as a short string. For example, a five-move purchase
            // after running out of moves records "Spent extra_moves_5 POL_OutOfMoves".
            App.Instance.EventManager.RegisterListenerForEvent<VirtualCurrencySpent>(e => events.Add("Spent " + e.Offer.Key() + " " + e.SubType));
            App.Instance.EventManager.RegisterListenerForEvent<CraftingDeeplink>(e => events.Add("Craft " + e.boostDescription.name + " " + e.fromBoostWheel));
            App.Instance.EventManager.RegisterListenerForEvent<ConstellationsMetadata>(e => events.Add("Metadata " + e.PendingStars));
            App.Instance.EventManager.RegisterListenerForEvent<LevelLoaded>(e => events.Add("LevelLoaded"));
        }

        /// <summary>
        /// Zero-based index into the main campaign; index 1 is the level whose dialog shows number
        /// "2".
        /// </summary>
        private static LevelDescription Level(int index)
        {
            return App.LocalPlayer.Metagame.MainCampaign.AllLevelDescriptions[index];
        }

        private void EnterLevel(int index)
        {
            App.SceneNavigator.GoToLevel(Level(index));
            // One frame lets the level scene load and the handler build its dialogs, HUD and board
            // before the test goes on.
            EngineLoop.Frame();
        }

        private static IPlayerInventory Inventory
        {
            // Fetched again on each use, so it always reads the current profile's inventory.
            get { return App.LocalPlayer.Profile.GetInventory(); }
        }

        private static Text Label(string name, Component parent)
        {
            return SceneBuilder.Add<Text>(name, parent);
        }

        private static TextMeshProUGUI Tmp(string name, Component parent)
        {
            return SceneBuilder.Add<TextMeshProUGUI>(name, parent);
        }

        /// <summary>
        /// Reads each object's own active flag in argument order, so asserts compare against a bool
        /// array such as { true, false }.
        /// </summary>
        private static bool[] Shown(params GameObject[] objects)
        {
            return objects.Select(o => o.activeSelf).ToArray();
        }

        // The store as far as opening it shows: the dialog over its three tabs (lives, coins, chests).
        private GameObject StorePrefab()
        {
            // The tab order (lives, coins, chests) fixes the indices. Opening from the home menu
            // or the point of loss is expected to select "Coins".
            StoreDialog store = SceneBuilder.Add<StoreDialog>("Store", prefabs);
            TabContainer tabs = SceneBuilder.Add<TabContainer>("Tabs", store);
            tabs.Set("tabButtons", new[] { SceneBuilder.Add<Button>("LivesTab", tabs), SceneBuilder.Add<Button>("CoinsTab", tabs), SceneBuilder.Add<Button>("ChestsTab", tabs) })
                .Set("tabPages", new[] { SceneBuilder.Child("Lives", tabs), SceneBuilder.Child("Coins", tabs), SceneBuilder.Child("Chests", tabs) });
            store.Set("tabContainer", tabs);
            return store.gameObject;
        }

        private static string SelectedStoreTab(GameObject store)
        {
            // Reads the private tabContainer through Get and returns the selected tab button's
            // name, for example "Coins".
            return ((TabContainer)store.GetComponent<StoreDialog>().Get("tabContainer")).GetSelectedTab().name;
        }

        #endregion

        #region Terms of service

        /// <summary>
        /// Continue, loading, the error pop-up and both try-again buttons start hidden, and only
        /// the gray continue starts shown. This way the tests see only what the dialog itself turns
        /// on.
        /// </summary>
        private ToSAcceptanceDialog TermsPrefab()
        {
            ToSAcceptanceDialog terms = SceneBuilder.Add<ToSAcceptanceDialog>("Terms", prefabs);
            // Scene loaded after acceptance; the acceptance test expects "Title" to be the active
            // scene afterwards.
            terms.NextScene = "Title";
            terms.ButtonActive = SceneBuilder.Child("Continue", terms, false);
            terms.ButtonInactive = SceneBuilder.Child("ContinueGray", terms);
            terms.LoadingString = SceneBuilder.Child("Loading", terms, false);
            terms.txtUserAge = Label("Age", terms);
            terms.txtDescription = Label("Description", terms);
            terms.txtContinueEnabled = Label("ContinueText", terms);
            terms.txtContinueDisabled = Label("ContinueGrayText", terms);
            terms.connectionErrorPopUp = SceneBuilder.Child("ErrorPopUp", terms, false);
            terms.buttonTryAgain = SceneBuilder.Child("TryAgain", terms, false);
            terms.buttonTryAgainInactive = SceneBuilder.Child("TryAgainGray", terms, false);
            terms.Set("userAgeSlider", SceneBuilder.Add<Slider>("AgeSlider", terms));
            return terms;
        }

        // Shows the terms as the boot scene does, its slider wired to the dialog.
        private ToSAcceptanceDialog ShowTerms(Action accepted)
        {
            // Create makes the shown dialog from the template and holds the callback that runs
            // once acceptance completes.
            ToSAcceptanceDialog terms = ToSAcceptanceDialog.Create(TermsPrefab().gameObject, accepted).GetComponent<ToSAcceptanceDialog>();
            ((Slider)terms.Get("userAgeSlider")).onValueChanged.AddListener(value => terms.OnSliderValueChanged());
            // One frame lets the new dialog start before the tests read its texts.
            EngineLoop.Frame();
            return terms;
        }

        /// <summary>
        /// The slider's value becomes the shown age: 0.2 shows "1" and enables Continue, 0 brings
        /// back the gray button, and 19.4 is saved as 20, so fractions round up in these cases.
        /// After confirming, the loading text appears and acceptance is saved as the string "True".
        /// Within 0.2 s the callback runs once, "Title" is active and the dialog is destroyed.
        /// </summary>
        [Fact]
        public void TermsTakeAnAgeAndOnConfirmationSaveTheAcceptanceAndLoadTheNextScene()
        {
            StartApp();
            int accepted = 0;
            ToSAcceptanceDialog terms = ShowTerms(() => accepted++);
            Slider slider = (Slider)terms.Get("userAgeSlider");
            bool eu = App.Localizer.IsEUCountryCode();
            // The description and the disabled button's label depend on whether the localizer
            // reports an EU country code, so the test picks its expected values the same way
            // instead of fixing one region.
            Assert.Equal(App.Localizer.GetLocalizedString(eu ? "TermsOfServiceDescription_EU" : "TermsOfServiceDescription_ROW"), terms.txtDescription.text);
            Assert.Equal(eu ? "Continue" : "Confirm", terms.txtContinueDisabled.text);

            slider.value = 0.2f;
            Assert.Equal("1", terms.txtUserAge.text);
            Assert.Equal(new[] { true, false }, Shown(terms.ButtonActive, terms.ButtonInactive));
            slider.value = 0f;
            Assert.Equal(new[] { false, true }, Shown(terms.ButtonActive, terms.ButtonInactive));
            slider.value = 19.4f;
            terms.OnContinueClicked();
            EngineLoop.Frame();

            Assert.True(terms.LoadingString.activeSelf);
            Assert.Equal(20, AgeCompliance.GetInstance().UserAge);
            Assert.True(AgeCompliance.GetInstance().IsAgeCompliant());
            Assert.Equal("True", PlayerPrefs.GetString("TOSAccepted"));
            // The callback and scene change come only after time runs, not in the frame that
            // follows the click.
            EngineLoop.Run(0.2f);
            Assert.Equal(1, accepted);
            Assert.Equal("Title", SceneManager.ActiveScene.name);
            // Unity's overloaded == reports a destroyed object as null, which is why these checks
            // use == rather than Assert.Null.
            Assert.True(terms == null);
        }

        /// <summary>
        /// With no network, confirming fails. Within 3 s the age label resets to "0", continue is
        /// grayed, the error pop-up shows with a gray try-again, and nothing is saved. Once the
        /// network is back, within 2 s the active try-again replaces the gray one. Retrying hides
        /// the pop-up, and within 0.3 s acceptance is saved, the callback runs once and the chosen
        /// age 30 is kept.
        /// </summary>
        [Fact]
        public void UnreachableAgeServiceResetsTheAgeAndTryAgainAppearsOnceConnected()
        {
            StartApp();
            int accepted = 0;
            ToSAcceptanceDialog terms = ShowTerms(() => accepted++);
            ((Slider)terms.Get("userAgeSlider")).value = 30f;
            // Sets the network bridge to no connection before Continue, so the age-compliance
            // request cannot complete.
            NimbleBridge_Network.GetComponent().SetNetworkStatus(NimbleBridge_Network.NimbleBridge_Network_Status.STATUS_NONE);

            terms.OnContinueClicked();
            EngineLoop.Run(3f);
            Assert.Equal("0", terms.txtUserAge.text);
            Assert.Equal(new[] { false, true, true, false, true }, Shown(terms.ButtonActive, terms.ButtonInactive, terms.connectionErrorPopUp, terms.buttonTryAgain, terms.buttonTryAgainInactive));
            Assert.False(PlayerPrefs.HasKey("TOSAccepted"));

            NimbleBridge_Network.GetComponent().SetNetworkStatus(NimbleBridge_Network.NimbleBridge_Network_Status.STATUS_OK);
            EngineLoop.Run(2f);
            Assert.Equal(new[] { true, false }, Shown(terms.buttonTryAgain, terms.buttonTryAgainInactive));

            terms.OnRetryNimbleRefreshAgeCompliance();
            Assert.False(terms.connectionErrorPopUp.activeSelf);
            EngineLoop.Run(0.3f);
            Assert.Equal("True", PlayerPrefs.GetString("TOSAccepted"));
            Assert.Equal(1, accepted);
            Assert.Equal(30, AgeCompliance.GetInstance().UserAge);
        }

        #endregion

        #region Title and home

        /// <summary>
        /// Holds the title scene's parts so tests can click them and read their visibility.
        /// </summary>
        private class TitleScene
        {
            public UIButtonEnterGame Start;
            public HomeMenu Menu;
            public HomeMenuLoader Loader;
            public GameObject Connect;
            public GameObject Invite;
        }

        private TitleScene BuildTitle()
        {
            TitleScene title = new TitleScene();
            // Store template for the home menu's store button.
            SceneBuilder.Add<Hud>().Set("storeDialogPrefab", StorePrefab());
            title.Start = SceneBuilder.Add<UIButtonEnterGame>("TouchToStart");
            // Built inactive; the home menu shows only once the loader's EnableHomeMenu runs.
            title.Menu = SceneBuilder.Add<HomeMenu>("HomeMenu", active: false);
            Animator animator = title.Menu.gameObject.AddComponent<Animator>();
            // These are set on the Animator type, not on this instance. The "Exit" clip lasts 0.5
            // s and raises OnExitFinished when it ends, which delays the level load after Play.
            Animator.ClipLengths["Exit"] = 0.5f;
            Animator.Events["Exit"] = "OnExitFinished";
            title.Connect = SceneBuilder.Child("Connect", title.Menu);
            title.Invite = SceneBuilder.Child("Invite", title.Menu);
            // Settings, animator, start button and both social buttons are private fields, so they
            // are assigned through Set. The tests read the visibility of the connect object and
            // the invite button.
            title.Menu.Set("SettingsDialogPrefab", SceneBuilder.Child("Settings", prefabs)).Set("Animator", animator).Set("StartButton", title.Start)
                .Set("FacebookConnectButton", title.Connect.AddComponent<Button>()).Set("FacebookConnectObject", title.Connect)
                .Set("InviteFriendsButton", title.Invite);
            // The loader reaches the menu only through this field, and EnableHomeMenu is what
            // activates it.
            title.Loader = SceneBuilder.Add<HomeMenuLoader>().Set("homeMenu", title.Menu);
            return title;
        }

        /// <summary>
        /// Touch-to-start does nothing before its 1.1 s sequence ends: there is no level and the
        /// back button stays off. At age 20 connect shows and invite hides, and connecting swaps
        /// them. Play starts the 0.5 s exit clip, so nothing has loaded at 0.4 s. By 0.6 s level 0
        /// is loaded, the constellations metadata event precedes LevelLoaded, and the back button
        /// is on. The go-to-map button then loads the map and clears the current level.
        /// </summary>
        [Fact]
        public void TitleWaitsForItsSequenceThenTheHomeMenuLogsInAndPlaySendsANewPlayerIntoLevelZero()
        {
            StartApp();
            // Age 20 passes the limit that hides the social buttons; the under-age test uses 12.
            AgeCompliance.GetInstance().UserAge = 20;
            TitleScene title = BuildTitle();

            title.Start.OnClick();
            EngineLoop.Frame();
            Assert.Null(App.SceneNavigator.CurrentLevel);
            Assert.False(((Component)App.Instance).GetComponent<BackButton>().enabled);

            EngineLoop.Run(1.1f);
            title.Loader.EnableHomeMenu();
            EngineLoop.Frame();
            Assert.Equal(new[] { true, false }, Shown(title.Connect, title.Invite));
            title.Menu.OnFacebookConnectClick();
            Assert.Equal(new[] { false, true }, Shown(title.Connect, title.Invite));
            title.Menu.OnSettingsClick();
            // Settings opens as a copy of its template under the dialog root, hence the "(Clone)"
            // suffix.
            Assert.Equal("Settings(Clone)", dialogs.transform.GetChild(0).gameObject.name);

            title.Menu.OnPlayButtonClick();
            EngineLoop.Run(0.4f);
            Assert.Null(App.SceneNavigator.CurrentLevel);
            EngineLoop.Run(0.2f);
            // The expected pending-star count is read from the profile's controller, so the event
            // string matches whatever count the new profile holds.
            ConstellationsController stars = ((ConstellationsPlayerProfile)App.LocalPlayer.Profile).constellationsController;
            Assert.Equal(new[] { "Metadata " + stars.pendingStarCount, "LevelLoaded" }, events);
            Assert.Same(Level(0), App.SceneNavigator.CurrentLevel);
            Assert.Equal(SceneNavigator.LevelScene, SceneManager.ActiveScene.name);
            Assert.True(((Component)App.Instance).GetComponent<BackButton>().enabled);

            SceneBuilder.Add<UIButtonGoToMap>().OnClick();
            EngineLoop.Frame();
            Assert.Equal(SceneNavigator.MapScene, SceneManager.ActiveScene.name);
            Assert.Null(App.SceneNavigator.CurrentLevel);
        }

        /// <summary>
        /// A star entry for the first level marks it as won, so touch-to-start goes straight to the
        /// map instead of into a level. The 1.1 s run lets the title sequence finish first.
        /// </summary>
        [Fact]
        public void TouchToStartSendsAPlayerWhoWonTheFirstLevelToTheMap()
        {
            StartApp();
            App.LocalPlayer.Profile.GetLevelProgress().Stars.Add(2);
            TitleScene title = BuildTitle();
            EngineLoop.Run(1.1f);

            title.Start.OnClick();
            EngineLoop.Frame();

            Assert.Equal(SceneNavigator.MapScene, SceneManager.ActiveScene.name);
            Assert.Null(App.SceneNavigator.CurrentLevel);
        }

        // The store's own pages are built by its Start on the next frame; opening it is what is shown here.
        [Fact]
        public void HomeMenuShowsNoSocialButtonUnderTheAgeLimitAndStoreOpensOnTheCoinsTab()
        {
            // At age 12 both social buttons stay hidden, and a connect click neither signs in to
            // Facebook nor shows them. The store button opens the store as the dialog root's first
            // child, tagged "Splash Coin HUD" for metrics and on the coins tab.
            StartApp();
            AgeCompliance.GetInstance().UserAge = 12;
            TitleScene title = BuildTitle();
            title.Loader.EnableHomeMenu();
            EngineLoop.Frame();

            Assert.Equal(new[] { false, false }, Shown(title.Connect, title.Invite));
            title.Menu.OnFacebookConnectClick();
            Assert.False(SocialFactory.GetSocialNetworkManager(SocialNetwork.Facebook).IsAuthenticated());
            Assert.Equal(new[] { false, false }, Shown(title.Connect, title.Invite));

            title.Menu.OnStoreClick();

            GameObject store = dialogs.transform.GetChild(0).gameObject;
            Assert.Equal("Splash Coin HUD", store.GetComponent<StoreDialog>().sourceForMetrics);
            Assert.Equal("Coins", SelectedStoreTab(store));
        }

        #endregion

        #region Level info

        /// <summary>
        /// The goal cell template lives in the prefab folder and is copied into the goals grid once
        /// per goal. The three stars start hidden, so the visible ones reflect progress alone.
        /// </summary>
        private GameObject LevelInfoPrefab()
        {
            LevelInfoDialog info = SceneBuilder.Add<LevelInfoDialog>("LevelInfo", prefabs);
            info.TitleText = Label("Title", info);
            info.NumberText = Label("Number", info);
            info.DescriptionText = Label("Description", info);
            info.AllGoalsGrid = SceneBuilder.Add<GridLayoutGroup>("Goals", info);
            LimitCell cell = SceneBuilder.Add<LimitCell>("GoalCell", prefabs);
            cell.Icon = SceneBuilder.Add<Image>("Icon", cell);
            cell.CountText = Label("Count", cell);
            info.GoalsCellPrefab = cell.gameObject;
            info.LoadingIndicator = SceneBuilder.Child("Loading", info, false);
            info.LoadingTipText = Label("Tip", info);
            info.gameObject.AddComponent<DialogStars>().EarnedStars = new[] { SceneBuilder.Child("Star1", info, false), SceneBuilder.Child("Star2", info, false), SceneBuilder.Child("Star3", info, false) };
            return info.gameObject;
        }

        private LevelInfoDialog ShowLevelInfo(int index)
        {
            // The number label is index + 1, so index 1 shows "2".
            LevelInfoDialog info = LevelInfoDialog.Create(LevelInfoPrefab(), Level(index), (index + 1).ToString()).GetComponent<LevelInfoDialog>();
            EngineLoop.Frame();
            return info;
        }

        /// <summary>
        /// With stars { 3, 2 } recorded, level index 1 shows its title, number and description. It
        /// gets one goal cell per limit, in the order time, score, butterflies; the time cell has
        /// no icon. Two of three stars show. OK shows the loader with a tip, and the next frame
        /// loads the level and destroys the dialog; the only event is LevelLoaded.
        /// </summary>
        [Fact]
        public void LevelInfoShowsTheLevelAndOkLoadsItWithATip()
        {
            StartApp();
            // Index 0 has 3 stars and index 1 has 2, the count the dialog's star row should show.
            App.LocalPlayer.Profile.GetLevelProgress().Stars.AddRange(new[] { 3, 2 });
            LevelInfoDialog info = ShowLevelInfo(1);

            Assert.Equal(new[] { "Windy Hills", "2", "To win: score 5000 points, free 2 butterflies in 25 moves within 90 seconds." },
                new[] { info.TitleText.text, info.NumberText.text, info.DescriptionText.text });
            LimitCell[] cells = info.AllGoalsGrid.GetComponentsInChildren<LimitCell>();
            Assert.Equal(new[] { "90", "5000", "2" }, cells.Select(c => c.CountText.text));
            Assert.Equal(new[] { null, "Score", "Butterfly" }, cells.Select(c => c.Icon.sprite == null ? null : c.Icon.sprite.name));
            DialogStars stars = info.GetComponent<DialogStars>();
            Assert.Equal(new[] { true, true, false }, Shown(stars.EarnedStars));

            info.HandleOkayClickCallback();
            Assert.True(info.LoadingIndicator.activeSelf);
            Assert.Equal("Match three gems of a kind.", info.LoadingTipText.text);
            EngineLoop.Frame();

            Assert.Equal(new[] { "LevelLoaded" }, events);
            Assert.Same(Level(1), App.SceneNavigator.CurrentLevel);
            Assert.True(info == null);
        }

        /// <summary>
        /// Inside level 0, OK on level 0's own info closes the dialog without a second LevelLoaded.
        /// Cancel on another level's info from inside a level closes every open dialog, including
        /// one opened after it. It then goes to the map with no current level.
        /// </summary>
        [Fact]
        public void LevelInfoOfTheCurrentLevelJustClosesAndCancelInsideALevelGoesToTheMap()
        {
            StartApp();
            EnterLevel(0);
            LevelInfoDialog current = ShowLevelInfo(0);
            current.HandleOkayClickCallback();
            EngineLoop.Frame();
            Assert.True(current == null);
            Assert.Equal(new[] { "LevelLoaded" }, events);

            LevelInfoDialog info = ShowLevelInfo(1);
            GameObject other = dialogs.ShowDialog(SceneBuilder.Child("Other", prefabs));
            info.HandleCancelClickCallback();
            EngineLoop.Frame();

            Assert.True(info == null);
            Assert.True(other == null);
            Assert.Null(App.SceneNavigator.CurrentLevel);
            Assert.Equal(SceneNavigator.MapScene, SceneManager.ActiveScene.name);
        }

        /// <summary>
        /// The title load replaces the level load started by OK. The dialog stays, its loader is
        /// hidden, no level is current and no event fires.
        /// </summary>
        [Fact]
        public void FailedLevelLoadHidesTheLoaderAndKeepsTheDialog()
        {
            StartApp();
            // Keeps the dialog root through the title load, so the dialog's state after the failed
            // load can still be read.
            UnityEngine.Object.DontDestroyOnLoad(dialogs.gameObject);
            LevelInfoDialog info = ShowLevelInfo(0);

            info.HandleOkayClickCallback();
            // Loaded in the same frame as the OK, before the level scene has loaded.
            SceneManager.LoadScene("Title");
            EngineLoop.Frame();

            Assert.True(info != null);
            Assert.False(info.LoadingIndicator.activeSelf);
            Assert.Null(App.SceneNavigator.CurrentLevel);
            Assert.Empty(events);
        }

        #endregion

        #region Point of loss

        /// <summary>
        /// Fills the template's texts, buttons and private parts, including the butterfly offer's
        /// localization key, then creates the shown dialog for the given loss. Every close is
        /// recorded as "Closed True" or "Closed False", following the flag the dialog passes.
        /// </summary>
        private PointOfLossDialog ShowPointOfLoss(LossDescription loss)
        {
            PointOfLossDialog pol = SceneBuilder.Add<PointOfLossDialog>("PointOfLoss", prefabs);
            pol.purchaseButton = SceneBuilder.Add<Button>("Buy", pol);
            pol.lossReasonText = Tmp("Reason", pol);
            pol.purchaseFiveMovesButtonText = Tmp("Five", pol);
            pol.costFiveMovesText = Tmp("FiveCost", pol);
            pol.purchaseTenMovesButtonText = Tmp("Ten", pol);
            pol.costTenMovesText = Tmp("TenCost", pol);
            pol.Set("buttonWithHeart", SceneBuilder.Child("WithHeart", pol)).Set("buttonNoHeart", SceneBuilder.Child("NoHeart", pol, false))
                .Set("lossTitleText", SceneBuilder.Child("LossTitle", pol)).Set("butterflyLossTitleText", SceneBuilder.Child("ButterflyTitle", pol, false))
                .Set("butterFliesEscapedGraphic", SceneBuilder.Child("Butterflies", pol, false)).Set("objectiveWidget", SceneBuilder.Child("Objective", pol))
                .Set("butterflyPoLOfferLocKey", "POL_ButterfliesEscapedOffer").Set("butterflyLossOfferIcon", SceneBuilder.Child("MagnetIcon", pol))
                .Set("eventLossAreYouSureInset", SceneBuilder.Child("SureInset", pol)).Set("eventLossAreYouSureTitle", SceneBuilder.Child("SureTitle", pol));
            PointOfLossDialog shown = PointOfLossDialog.CreatePointOfLossDialog(pol.gameObject, loss);
            shown.OnDialogClosed = accepted => events.Add("Closed " + accepted);
            EngineLoop.Frame();
            return shown;
        }

        private static GameObject Part(PointOfLossDialog pol, string field)
        {
            // Reads a private GameObject field of the dialog by name, for visibility checks.
            return (GameObject)pol.Get(field);
        }

        private static int MoveLimit()
        {
            // Assumes the current level has a move limit and takes the first one Find returns.
            return App.SceneNavigator.CurrentLevel.Limits.Find(l => l.Limit.Variable == LimitVariable.Move).Limit.Value;
        }

        /// <summary>
        /// With costPerExtraMove 8, the offers read +5 moves for 40 and +10 moves for 80, that is 8
        /// per move. From 100 coins, two purchase clicks spend once: 60 coins remain and the limit
        /// goes from 20 to 25. No extra moves stay in the inventory, one Spent event precedes the
        /// close, and the resume sound plays. Re-entering the level shows 20 again, so the extra
        /// moves held only for that play.
        /// </summary>
        [Fact]
        public void PointOfLossOffersTunedMovesAndBuysThemWithCoinsForThatPlay()
        {
            StartApp("""{ "IntProperties": [ { "name": "costPerExtraMove", "value": 8 } ] }""");
            EnterLevel(0);
            // Drops the LevelLoaded from entering, so the list holds only what the dialog causes.
            events.Clear();
            Inventory.AddInventory(InventoryItems.Coins, 100);
            PointOfLossDialog pol = ShowPointOfLoss(LossDescriptions.OutOfMoves);

            Assert.Equal(new[] { "You ran out of moves!", "+5 moves", "40", "+10 moves", "80" },
                new[] { pol.lossReasonText.text, pol.purchaseFiveMovesButtonText.text, pol.costFiveMovesText.text, pol.purchaseTenMovesButtonText.text, pol.costTenMovesText.text });
            Assert.Equal(new[] { true, false, false }, Shown(Part(pol, "lossTitleText"), Part(pol, "butterflyLossTitleText"), Part(pol, "eventLossAreYouSureTitle")));

            pol.OnPurchaseClick();
            // The second click comes after the first purchase; the asserts below show it neither
            // spends coins nor adds moves.
            pol.OnPurchaseClick();
            EngineLoop.Frame();

            Assert.Equal(60, Inventory.QuantityInInventory(InventoryItems.Coins));
            Assert.Equal(25, MoveLimit());
            Assert.Equal(0, Inventory.QuantityInInventory(InventoryItems.ExtraMoves));
            Assert.Equal(new[] { "Spent extra_moves_5 POL_OutOfMoves", "Closed True" }, events);
            Assert.Equal(AudioEventList.PLAY_POL_EXTRAMOVES_GAMEPLAYRESUMED, App.SoundManager.LastSoundEvent);
            Assert.True(pol == null);

            App.SceneNavigator.GoToMap();
            EnterLevel(0);
            Assert.Equal(20, MoveLimit());
        }

        /// <summary>
        /// With the same tuning, the butterfly loss shows its own reason and the prices 50 and 90.
        /// The butterfly title and graphic show and the objective widget hides. Buying ten moves
        /// raises the limit from 20 to 30 and leaves 10 of the 100 coins. The magnet then clears
        /// the butterfly cell while the red gem stays.
        /// </summary>
        [Fact]
        public void EscapedButterfliesLossKeepsItsPricesAndRunsTheMagnetAfterThePurchase()
        {
            StartApp("""{ "IntProperties": [ { "name": "costPerExtraMove", "value": 8 } ] }""");
            // The second cell holds the butterfly the magnet is expected to remove.
            boardGems = new[] { "Red", ViewCell.Butterfly };
            EnterLevel(0);
            Inventory.AddInventory(InventoryItems.Coins, 100);
            PointOfLossDialog pol = ShowPointOfLoss(LossDescriptions.ButterfliesEscaped);

            Assert.Equal(new[] { "Get more moves and call the butterflies back!", "50", "90" }, new[] { pol.lossReasonText.text, pol.costFiveMovesText.text, pol.costTenMovesText.text });
            Assert.Equal(new[] { false, true, true, false }, Shown(Part(pol, "lossTitleText"), Part(pol, "butterflyLossTitleText"), Part(pol, "butterFliesEscapedGraphic"), Part(pol, "objectiveWidget")));

            pol.OnPurchaseClickTenMoves();

            Assert.Equal(30, MoveLimit());
            Assert.Equal(new[] { "Red", null }, board.Cells().Select(c => c.Gem));
            Assert.Equal(10, Inventory.QuantityInInventory(InventoryItems.Coins));
        }

        // Like the home store, the store's pages build on the next frame; the opened store is what is shown.
        [Fact]
        public void PointOfLossOpensTheCoinStoreWhenThePlayerIsShort()
        {
            // Without coins, buying opens the store as the dialog root's second child, after the
            // still-open point of loss. The store is tagged "Point Of Loss" and opens on the coins
            // tab, and the move limit stays 20.
            StartApp();
            EnterLevel(0);
            PointOfLossDialog pol = ShowPointOfLoss(LossDescriptions.OutOfMoves);

            pol.OnPurchaseClick();

            GameObject store = dialogs.transform.GetChild(1).gameObject;
            Assert.Equal("Point Of Loss", store.GetComponent<StoreDialog>().sourceForMetrics);
            Assert.Equal("Coins", SelectedStoreTab(store));
            Assert.Equal(20, MoveLimit());
            Assert.True(pol != null);
        }

        /// <summary>
        /// With ResetProgressionOnLoss set, the first close swaps the loss title and reason for the
        /// are-you-sure title and inset, and records nothing. Only the second close destroys the
        /// dialog and records "Closed False".
        /// </summary>
        [Fact]
        public void CampaignThatResetsOnLossAsksOnceBeforeTheDialogCloses()
        {
            StartApp();
            EnterLevel(0);
            events.Clear();
            App.LocalPlayer.Metagame.ActiveCampaign.ResetProgressionOnLoss = true;
            PointOfLossDialog pol = ShowPointOfLoss(LossDescriptions.OutOfMoves);

            pol.OnCloseClick();
            EngineLoop.Frame();
            Assert.True(pol != null);
            Assert.Equal(new[] { true, true, false, false }, Shown(Part(pol, "eventLossAreYouSureTitle"), Part(pol, "eventLossAreYouSureInset"), Part(pol, "lossTitleText"), pol.lossReasonText.gameObject));
            Assert.Empty(events);

            pol.OnCloseClick();
            EngineLoop.Frame();
            Assert.True(pol == null);
            Assert.Equal(new[] { "Closed False" }, events);
        }

        #endregion

        #region Boosts

        /// <summary>
        /// The button template sits in the prefab folder. The selector is built inactive, so its
        /// template and grid are set before it activates and starts filling the grid.
        /// </summary>
        private UIBoostSelector BoostSelector()
        {
            UIButtonBoost button = SceneBuilder.Add<UIButtonBoost>("BoostButton", prefabs);
            button.gameObject.AddComponent<Button>();
            button.QuantityLabel = Label("Quantity", button);
            button.Icon = SceneBuilder.Add<Image>("Icon", button);
            button.NormalBackground = SceneBuilder.Add<Image>("Normal", button);
            button.SelectedBackground = SceneBuilder.Add<Image>("Selected", button);
            button.Badge = SceneBuilder.Add<Image>("Badge", button);
            button.PlusButton = SceneBuilder.Add<Image>("Plus", button).gameObject;
            button.notSelectedScaleFactor = 0.8f;
            button.selectedScaleFactor = 1.2f;
            button.selectionTransitionTime = 0.1f;
            UIBoostSelector selector = SceneBuilder.Add<UIBoostSelector>("Boosts", active: false);
            selector.BoostIconTemplate = button.gameObject;
            selector.Grid = SceneBuilder.Add<GridLayoutGroup>("Grid", selector);
            selector.gameObject.SetActive(true);
            return selector;
        }

        private static UIButtonBoost Button(UIBoostSelector selector, string boost)
        {
            // Single fails the test when the grid holds no button, or more than one, for that
            // boost.
            return selector.Grid.GetComponentsInChildren<UIButtonBoost>().Single(b => b.Boost.name == boost);
        }

        /// <summary>
        /// Selected takes precedence: a visible selected background means "selected". Otherwise an
        /// interactable button is "default" and a non-interactable one is "grayed".
        /// </summary>
        private static string Mode(UIButtonBoost button)
        {
            if (button.SelectedBackground.gameObject.activeSelf)
            {
                return "selected";
            }
            return button.GetComponent<Button>().interactable ? "default" : "grayed";
        }

        private static void Click(UIButtonBoost button)
        {
            // Fails on a grayed button, so every click in the tests also proves the button could
            // be pressed.
            Assert.True(button.GetComponent<Button>().interactable);
            button.OnClick();
        }

        private static BoostDescription Boost(string name)
        {
            // Finds a boost by name among all boosts; Single fails if there is none or more than
            // one.
            return Boosts.All.AllItems.Single(b => b.name == name);
        }

        /// <summary>
        /// Two frames after the selector starts, only the hammer (held twice) has a button, with
        /// "2", the badge and no plus. Unlocking the magnet adds a button with "0" and a plus, and
        /// clicking it opens crafting from the boost wheel. Selecting the hammer grays the magnet;
        /// tapping cell 0 clears the red gem, leaves "1" and restores both. With one magnet,
        /// clicking it clears the butterfly, uses it up and grays it.
        /// </summary>
        [Fact]
        public void BoostButtonsShowStockTargetOrFireAndOpenCraftingWhenEmpty()
        {
            StartApp();
            boardGems = new[] { "Red", "Blue", ViewCell.Butterfly };
            EnterLevel(0);
            Inventory.AddInventory(Boost("Hammer"), 2);
            UIBoostSelector selector = BoostSelector();
            EngineLoop.Frame();
            // The grid is read only after two frames, when the buttons are expected to exist.
            EngineLoop.Frame();

            UIButtonBoost hammer = Button(selector, "Hammer");
            Assert.Single(selector.Grid.GetComponentsInChildren<UIButtonBoost>());
            Assert.Equal("2", hammer.QuantityLabel.text);
            Assert.Equal(new[] { true, false }, Shown(hammer.Badge.gameObject, hammer.PlusButton));
            Assert.Equal("HammerSupplemental", hammer.Icon.sprite.name);

            Inventory.Unlock(Boosts.ButterflyMagnet);
            EngineLoop.Frame();
            UIButtonBoost magnet = Button(selector, "ButterflyMagnet");
            Assert.Equal("0", magnet.QuantityLabel.text);
            Assert.Equal(new[] { false, true }, Shown(magnet.Badge.gameObject, magnet.PlusButton));
            Click(magnet);
            Assert.Equal(new[] { "Craft ButterflyMagnet True" }, events.Where(e => e.StartsWith("Craft")));

            Click(hammer);
            Assert.Equal(new[] { "selected", "grayed" }, new[] { Mode(hammer), Mode(magnet) });
            board.Cells()[0].OnPointerClick(null);
            Assert.Equal(new[] { null, "Blue", ViewCell.Butterfly }, board.Cells().Select(c => c.Gem));
            Assert.Equal("1", hammer.QuantityLabel.text);
            Assert.Equal(new[] { "default", "default" }, new[] { Mode(hammer), Mode(magnet) });

            Inventory.AddInventory(Boosts.ButterflyMagnet, 1);
            Click(magnet);
            Assert.Equal(new[] { null, "Blue", null }, board.Cells().Select(c => c.Gem));
            Assert.Equal(0, Inventory.QuantityInInventory(Boosts.ButterflyMagnet));
            Assert.Equal(new[] { "default", "grayed" }, new[] { Mode(hammer), Mode(magnet) });
        }

        /// <summary>
        /// In hammer mode, a tap on the empty cell and a tap while board control is off both leave
        /// the red gem and keep the hammer selected. A second click on the hammer turns the mode
        /// off; a tap then changes nothing, and the single hammer is never spent. Destroying the
        /// selector must leave ViewBoard's private static BoostActiveEvent null, so no handler
        /// outlives the selector.
        /// </summary>
        [Fact]
        public void HammerModeIgnoresEmptyCellsAndTouchesWhileControlIsOffAndTogglesOff()
        {
            StartApp();
            boardGems = new[] { "Red", null };
            EnterLevel(0);
            Inventory.AddInventory(Boost("Hammer"), 1);
            UIBoostSelector selector = BoostSelector();
            EngineLoop.Frame();
            EngineLoop.Frame();
            UIButtonBoost hammer = Button(selector, "Hammer");

            Click(hammer);
            board.Cells()[1].OnPointerClick(null);
            board.DisableControl();
            board.Cells()[0].OnPointerClick(null);
            Assert.Equal("Red", board.Cells()[0].Gem);
            Assert.Equal("selected", Mode(hammer));

            board.EnableControl();
            Click(hammer);
            board.Cells()[0].OnPointerClick(null);
            Assert.Equal("Red", board.Cells()[0].Gem);
            Assert.Equal("default", Mode(hammer));
            Assert.Equal(1, Inventory.QuantityInInventory(Boost("Hammer")));

            UnityEngine.Object.Destroy(selector.gameObject);
            EngineLoop.Frame();
            // Read through reflection because the field is private and static.
            Assert.Null(typeof(ViewBoard).GetField("BoostActiveEvent", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
        }

        #endregion

        #region Timers and balloons

        /// <summary>
        /// Extends the item's remaining time on the profile's temporals; the cast assumes the
        /// profile returns PlayerTemporals.
        /// </summary>
        private static void Hold(TemporalItem item, TimeSpan time)
        {
            ((PlayerTemporals)App.LocalPlayer.Profile.GetTemporals()).Extend(item, time);
        }

        private static TimerDisplay Timer(TemporalItem item, bool hours = false)
        {
            // Built inactive so the countdown's item, hour mode, text and source are all set
            // before it activates.
            TimerDisplay timer = SceneBuilder.Add<TimerDisplay>("Timer", active: false);
            TemporalItemCountdown countdown = timer.gameObject.AddComponent<TemporalItemCountdown>().Set("item", item).Set("displayHours", hours);
            timer.Set("timerText", Tmp("Text", timer)).Set("timerSource", countdown);
            timer.gameObject.SetActive(true);
            return timer;
        }

        /// <summary>
        /// Reads the current string of the display's private timerText field.
        /// </summary>
        private static string TimerText(TimerDisplay timer)
        {
            return ((TextMeshProUGUI)timer.Get("timerText")).text;
        }

        /// <summary>
        /// Fifty hours of infinite lives read "2 days left" in day mode and 49:59:5x in hour mode,
        /// the last digit left open for elapsed time. An unheld treat shows 00:00:00 and its text
        /// stays empty. After 90 minutes are added and 1.05 s pass, both treat displays read
        /// 01:29:5x. The balloon and background selector added on the level load show level index
        /// 1's goals and background.
        /// </summary>
        [Fact]
        public void TimersCountDownAndBalloonAndBackgroundFollowTheLevel()
        {
            StartApp();
            Hold(TemporalItems.InfiniteLives, TimeSpan.FromHours(50));
            TimerDisplay days = Timer(TemporalItems.InfiniteLives);
            TimerDisplay hours = Timer(TemporalItems.InfiniteLives, true);
            TimerDisplay treat = Timer(TemporalItems.FreeChickenTreat);
            TemporalItemText treatText = SceneBuilder.Add<TemporalItemText>("Treat", active: false);
            treatText.timerText = Tmp("Text", treatText);
            treatText.gameObject.SetActive(true);
            Assert.Equal("2 days left", TimerText(days));
            Assert.Matches("^49:59:5\\d$", TimerText(hours));
            Assert.Equal("00:00:00", TimerText(treat));
            Assert.Equal(string.Empty, treatText.timerText.text);

            Hold(TemporalItems.FreeChickenTreat, TimeSpan.FromMinutes(90));
            EngineLoop.Run(1.05f);
            Assert.Matches("^01:29:5\\d$", TimerText(treat));
            Assert.Matches("^01:29:5\\d$", treatText.timerText.text);

            InGameGoalsBalloon balloon = null;
            LevelBackgroundSelector backgrounds = null;
            // This handler has no scene-name check and runs on any load; the only load after it
            // subscribes is the level.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                balloon = SceneBuilder.Add<InGameGoalsBalloon>("Balloon");
                balloon.GoalsLabel = Label("Goals", balloon);
                backgrounds = SceneBuilder.Add<LevelBackgroundSelector>("Background", active: false);
                // For the level at index 1, only Windmill's range 1..1 holds it. Meadow ends at 0,
                // Hills has its minimum above its maximum, and Sea starts at 5.
                backgrounds.Set("backgrounds", new List<LevelBackgroundSelector.BackgroundSection>
                {
                    new LevelBackgroundSelector.BackgroundSection { prefab = SceneBuilder.Child("Meadow", prefabs), minLevel = 0, maxLevel = 0 },
                    new LevelBackgroundSelector.BackgroundSection { prefab = SceneBuilder.Child("Hills", prefabs), minLevel = 1, maxLevel = 0 },
                    new LevelBackgroundSelector.BackgroundSection { prefab = SceneBuilder.Child("Windmill", prefabs), minLevel = 1, maxLevel = 1 },
                    new LevelBackgroundSelector.BackgroundSection { prefab = SceneBuilder.Child("Sea", prefabs), minLevel = 5, maxLevel = 9 }
                });
                backgrounds.gameObject.SetActive(true);
            };
            EnterLevel(1);
            EngineLoop.Frame();

            Assert.Equal("To win: score 5000 points, free 2 butterflies in 25 moves within 90 seconds.", balloon.GoalsLabel.text);
            Assert.Equal("Windmill(Clone)", backgrounds.transform.GetChild(0).gameObject.name);
        }

        #endregion

        #region Positive thoughts

        /// <summary>
        /// Showing a thought enables exactly one of the cat and crow rigs and turns board touch
        /// off; the test reads which rig was chosen. The first state change triggers "release" on
        /// that rig, shows the message with the rig's lowercase bool set, and fills the greeting,
        /// message and salutation from index-0 localized keys. The second triggers "close" and
        /// "cloudexit". The object is destroyed between 1.4 and 1.6 s, and touch comes back.
        /// </summary>
        [Fact]
        public void PositiveThoughtReleasesACharacterWithAMessageThenClosesAndGivesBoardControlBack()
        {
            StartApp();
            EnterLevel(0);
            // Built inactive so the rigs, texts and arrays are set before it activates.
            PositiveThoughtsInteraction thought = SceneBuilder.Add<PositiveThoughtsInteraction>("PositiveThought", active: false);
            thought.CatRig = SceneBuilder.Child("Cat", thought, false);
            thought.CrowRig = SceneBuilder.Child("Crow", thought, false);
            SceneBuilder.Add<Animator>("CatBody", thought.CatRig.transform);
            SceneBuilder.Add<Animator>("CrowBody", thought.CrowRig.transform);
            thought.Content = SceneBuilder.Add<Animator>("Cloud", thought).gameObject;
            thought.Message = SceneBuilder.Add<Animator>("Message", thought).gameObject;
            thought.Message.SetActive(false);
            thought.GreetingObject = Label("Greeting", thought);
            thought.MessageObject = Label("MessageText", thought);
            thought.SalutationObject = Label("Salutation", thought);
            thought.TapToOpen = Label("TapToOpen", thought);
            thought.TapToContinue = Label("TapToContinue", thought);
            // One entry per array, so the chosen greeting and message can only be index 0, which
            // the key check relies on.
            thought.GreetingsCat = new[] { "Hello" };
            thought.MessageCat = new[] { "Matches" };
            thought.GreetingsCrow = new[] { "WellMet" };
            thought.MessageCrow = new[] { "OneMove" };
            thought.gameObject.SetActive(true);
            EngineLoop.Frame();

            bool cat = thought.CatRig.activeSelf;
            Assert.NotEqual(cat, thought.CrowRig.activeSelf);
            Assert.Equal("Tap to open", thought.TapToOpen.text);
            Assert.False(BoardTouchControl.Instance.enabled);

            thought.ChangeState();
            string who = cat ? "Cat" : "Crow";
            Assert.Equal(new[] { "release" }, (cat ? thought.CatRig : thought.CrowRig).GetComponentsInChildren<Animator>().Single().Triggers);
            Assert.True(thought.Message.activeSelf);
            Assert.True(thought.Message.GetComponent<Animator>().Bools[who.ToLowerInvariant()]);
            Assert.Equal(new[] { "PositiveThoughtsGreetings" + who + "0", "PositiveThoughtsMessage" + who + "0", "PositiveThoughtsSalutation" + who }.Select(id => App.Localizer.GetLocalizedString(id)),
                new[] { thought.GreetingObject.text, thought.MessageObject.text, thought.SalutationObject.text });

            thought.ChangeState();
            Assert.Equal(new[] { "close" }, thought.Message.GetComponent<Animator>().Triggers);
            Assert.Equal(new[] { "cloudexit" }, thought.Content.GetComponent<Animator>().Triggers);
            EngineLoop.Run(1.4f);
            Assert.True(thought != null);
            EngineLoop.Run(0.2f);
            Assert.True(thought == null);
            Assert.True(BoardTouchControl.Instance.enabled);
        }

        #endregion

        #region Button delegate, gift box and prefab choice

        /// <summary>
        /// A click sent with no subscribers must not throw, which Dispose would catch. With two
        /// subscribers adding 1 and 10, the total 11 shows each ran exactly once.
        /// </summary>
        [Fact]
        public void ButtonDelegateForwardsItsClickToEverySubscriber()
        {
            UIButtonDelegate button = SceneBuilder.Add<UIButtonDelegate>();
            World.SendToObject(button.gameObject, "OnClick");
            int clicks = 0;
            button.OnClickCallback += () => clicks++;
            button.OnClickCallback += () => clicks += 10;

            World.SendToObject(button.gameObject, "OnClick");

            Assert.Equal(11, clicks);
        }

        /// <summary>
        /// The controller copies the gift box template under itself. It puts its own layer on the
        /// box and on the ribbon under the inactive lid, and gives the ribbon the "Gifts" sorting
        /// layer and order 3. Starting ready to collect plays the Collect clip, with the coin
        /// reward hidden as the reward's last child. Opening plays Open and shows the coins between
        /// 1.9 and 2.1 s; Remove then IdleClosed ends on Idle.
        /// </summary>
        [Fact]
        public void GiftboxLoadsPlaysItsStatesAndRevealsTheRewardTwoSecondsAfterOpening()
        {
            GiftboxWidget widget = SceneBuilder.Add<GiftboxWidget>("Giftbox", prefabs);
            Animator boxAnimator = widget.gameObject.AddComponent<Animator>();
            SceneBuilder.Add<Renderer>("Ribbon", SceneBuilder.Child("Lid", widget, false).transform);
            widget.Set("giftboxAnimator", boxAnimator).Set("sparkles", SceneBuilder.Add<ParticleSystem>("Sparkles", widget));
            RewardMoment reward = SceneBuilder.Add<RewardMoment>("Reward");
            reward.Set("rewardPrefab", SceneBuilder.Child("Coins", prefabs)).Set("particles", SceneBuilder.Add<ParticleSystem>("Burst", reward));
            GiftboxController controller = SceneBuilder.Add<GiftboxController>("GiftboxSlot", active: false);
            // The slot's layer, which the box and its ribbon are expected to take on.
            controller.gameObject.layer = 5;
            controller.Set("rewardMoment", reward).Set("giftboxPrefab", widget.gameObject).Set("animSortingLayerName", "Gifts")
                .Set("animSortingOrder", 3).Set("initialState", GiftboxState.ReadyToCollect);
            controller.gameObject.SetActive(true);
            EngineLoop.Frame();

            GameObject box = controller.transform.GetChild(0).gameObject;
            Animator animator = box.GetComponent<Animator>();
            // Passing true includes inactive children, so the ribbon under the hidden lid is
            // found.
            Renderer ribbon = box.GetComponentsInChildren<Renderer>(true).Single();
            Assert.Equal("GiftBox_Llama_Collect", animator.LastPlayed);
            Assert.Equal(new object[] { 5, 5, "Gifts", 3 }, new object[] { box.layer, ribbon.gameObject.layer, ribbon.sortingLayerName, ribbon.sortingOrder });
            GameObject coins = reward.transform.GetChild(reward.transform.childCount - 1).gameObject;
            Assert.False(coins.activeSelf);

            controller.SetState(GiftboxState.OpenBox);
            Assert.Equal("GiftBox_Llama_Open", animator.LastPlayed);
            EngineLoop.Run(1.9f);
            Assert.False(coins.activeSelf);
            EngineLoop.Run(0.2f);
            Assert.True(coins.activeSelf);
            controller.SetState(GiftboxState.Remove);
            controller.SetState(GiftboxState.IdleClosed);
            Assert.Equal("GiftBox_Llama_Idle", animator.LastPlayed);
        }

        /// <summary>
        /// On this host the selector shows the WebGL prefab, hides the mobile one and returns the
        /// WebGL Image. The loader uses the WebGL concept ID and makes a "TitleScreenArt" copy
        /// parented under itself.
        /// </summary>
        [Fact]
        public void PrefabChoiceShowsTheHostsPrefabOrLoadsItsBundle()
        {
            StartApp();
            // Built inactive, as is the loader below, so the prefab fields and concept IDs are set
            // before activation.
            PrefabSelector selector = SceneBuilder.Add<PrefabSelector>("Selector", active: false);
            selector.MobilePrefab = SceneBuilder.Add<Image>("Mobile", selector).gameObject;
            selector.WebGLPrefab = SceneBuilder.Add<Image>("Desktop", selector).gameObject;
            selector.gameObject.SetActive(true);
            PrefabSelectLoader loader = SceneBuilder.Add<PrefabSelectLoader>("Loader", active: false);
            loader.mobilePrefabConceptID = "NotShipped";
            loader.webglPrefabConceptID = "TitleScreenArt";
            loader.gameObject.SetActive(true);

            Assert.Equal(new[] { false, true }, Shown(selector.MobilePrefab, selector.WebGLPrefab));
            Assert.Same(selector.WebGLPrefab.GetComponent<Image>(), selector.SelectPrefab<Image>());
            Assert.Equal("TitleScreenArt(Clone)", loader.SelectPrefab<Image>().gameObject.name);
            Assert.Same(loader.transform, loader.SelectPrefab<Image>().transform.parent);
        }

        #endregion
    }
}
