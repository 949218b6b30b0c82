using System.Collections.Generic;
using Bejeweled;
using Bejeweled.Bundles;
using Bejeweled.Content;
using Bejeweled.Events;
using Bejeweled.impl;
using Bejeweled.Meta;
using Bejeweled.Persistence;
using Bejeweled.Platform;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The app's start, its dialogs and navigation, and the services they rest on.</summary>
    public class AppTests
    {
        public AppTests()
        {
            EngineLoop.Reset();
        }

        private class ProbeDialog : Dialog
        {
            public bool started;

            void Start()
            {
                started = true;
            }
        }

        private class BaseEvent
        {
        }

        private class DerivedEvent : BaseEvent
        {
        }

        [Fact]
        public void StartGivesAnInitializedAppWithItsServices()
        {
            BejApp app = SceneBuilder.StartApp();

            Assert.Same(app, App.Instance);
            Assert.True(App.Instance.IsInitialized);
            Assert.NotNull(App.Instance.EventManager);
            Assert.Same(App.Instance.Localizer, App.Localizer);
            Assert.Equal("Continue", App.Localizer.GetLocalizedString("ButtonContinue"));
            Assert.False(app.GetComponent<BackButton>().enabled);
            Assert.Same(App.Instance.LocalPlayer, App.LocalPlayer);
            Assert.NotNull(App.LocalPlayer.Profile);
            string playerID = GamePersistableManager.PlayerID.StringValue;
            Assert.False(string.IsNullOrEmpty(playerID));
            Assert.Equal(playerID, UnityPlatform.StaticUnityPlatform.Get().GetLocalUID());
            // Initialized tunables answer (before Initialize they have no provider and throw).
            Assert.False(ServerSideTunablesManager.Instance.HasKey("NoSuchTunable"));

            EngineLoop.Frame();
            SceneManager.LoadScene(SceneNavigator.MapScene);
            EngineLoop.Frame();
            Assert.True(app != null);
        }

        [Fact]
        public void ShownDialogStartsNextFrameAndCloseAllClosesEveryDialog()
        {
            DialogManager manager = SceneBuilder.Add<DialogManager>();
            ProbeDialog prefab = SceneBuilder.Add<ProbeDialog>("Prefab", active: false);

            GameObject first = manager.ShowDialog(prefab.gameObject);
            Assert.True(first.activeInHierarchy);
            Assert.Same(manager.transform, first.transform.parent);
            Assert.False(first.GetComponent<ProbeDialog>().started);
            EngineLoop.Frame();
            Assert.True(first.GetComponent<ProbeDialog>().started);

            GameObject second = manager.ShowDialog(prefab.gameObject, null);
            Assert.Equal(1, second.transform.GetSiblingIndex());
            manager.CloseAllDialogs();
            EngineLoop.Frame();
            Assert.True(first == null);
            Assert.True(second == null);
            Assert.Null(manager.ShowDialog(null));
        }

        [Fact]
        public void GoToLevelLoadsItsSceneAndGoToMapLeavesIt()
        {
            BejApp app = SceneBuilder.StartApp();
            List<string> seen = new List<string>();
            App.Instance.EventManager.RegisterListenerForEvent<LevelLoaded>(e => seen.Add("loaded " + SceneManager.ActiveScene.name));
            App.Instance.EventManager.RegisterListenerForEvent<LevelUnloaded>(e => seen.Add("unloaded"));
            LevelDescription level = new LevelDescription();

            App.SceneNavigator.GoToLevel(level);
            Assert.Same(level, App.SceneNavigator.CurrentLevel);
            Assert.Empty(seen);
            EngineLoop.Frame();
            Assert.Equal(new[] { "loaded Level" }, seen);

            App.SceneNavigator.GoToMap();
            Assert.Null(App.SceneNavigator.CurrentLevel);
            Assert.Equal(new[] { "loaded Level", "unloaded" }, seen);
            EngineLoop.Frame();
            Assert.Equal(SceneNavigator.MapScene, SceneManager.ActiveScene.name);
            Assert.True(app != null);
        }

        [Fact]
        public void LevelWhoseSceneDoesNotLoadFailsAndIsCleared()
        {
            SceneBuilder.StartApp();
            bool loaded = false;
            bool failed = false;
            App.Instance.EventManager.RegisterListenerForEvent<LevelLoaded>(e => loaded = true);
            App.SceneNavigator.OnLevelLoadFailed += () => failed = true;

            App.SceneNavigator.GoToLevel(new LevelDescription(), true);
            SceneManager.LoadScene("Title");
            EngineLoop.Frame();

            Assert.True(failed);
            Assert.False(loaded);
            Assert.Null(App.SceneNavigator.CurrentLevel);
        }

        [Fact]
        public void BackKeyClosesTheTopDialogOnlyWhenEnabled()
        {
            BejApp app = SceneBuilder.StartApp();
            DialogManager manager = SceneBuilder.Add<DialogManager>();
            ProbeDialog prefab = SceneBuilder.Add<ProbeDialog>("Prefab", active: false);
            GameObject bottom = manager.ShowDialog(prefab.gameObject);
            GameObject top = manager.ShowDialog(prefab.gameObject);

            EngineLoop.QueueKey(KeyCode.Escape);
            EngineLoop.Frame();
            Assert.True(top != null);

            app.GetComponent<BackButton>().enabled = true;
            EngineLoop.QueueKey(KeyCode.Escape);
            EngineLoop.Frame();
            Assert.True(top == null);
            Assert.True(bottom != null);
        }

        [Fact]
        public void EventsReachExactTypeListenersInOrderOverASnapshot()
        {
            EventManager events = new EventManager();
            List<string> seen = new List<string>();
            System.Action<BaseEvent> first = e => seen.Add("first");
            System.Action<BaseEvent> third = e => seen.Add("third");
            System.Action<BaseEvent> second = null;
            second = e =>
            {
                seen.Add("second");
                events.UnregisterListenerForEvent(first);
                events.RegisterListenerForEvent(third);
            };
            events.RegisterListenerForEvent(first);
            events.RegisterListenerForEvent(second);
            events.RegisterListenerForEvent(first);
            events.RegisterListenerForEvent<DerivedEvent>(e => seen.Add("derived"));

            events.SendEvent(new BaseEvent());
            Assert.Equal(new[] { "first", "second" }, seen);

            seen.Clear();
            events.SendEvent<BaseEvent>();
            Assert.Equal(new[] { "second", "third" }, seen);

            seen.Clear();
            events.UnregisterListenerForEvent(second);
            events.UnregisterListenerForEvent<LevelLoaded>(e => { });
            events.SendEvent(new DerivedEvent());
            Assert.Equal(new[] { "derived" }, seen);
        }

        [Fact]
        public void LocalizerReplacesKeysAndGivesUnknownIdsBack()
        {
            Localizer localizer = new Localizer();
            UnityEngine.UI.Text label = SceneBuilder.Add<UnityEngine.UI.Text>();

            localizer.UpdateTextWithLocalizedString(label, "GiftRecipientLabel", new Dictionary<string, string> { { "{PLAYER_NAME}", "Ann" } });
            Assert.Equal("To: Ann", label.text);
            Assert.Equal("To: {PLAYER_NAME}", localizer.GetLocalizedString("GiftRecipientLabel", null));
            Assert.Equal("NoSuchString", localizer.GetLocalizedString("NoSuchString"));
            Assert.Equal("12,500", localizer.FormatNumber(12500));
            Assert.Equal("1d 3h", localizer.GetTimeString(new System.TimeSpan(1, 3, 20, 0), 2, false, true));
        }

        [Fact]
        public void PackagedBundleArrivesAtOnceAndOtherBundlesFailNextFrame()
        {
            AssetBundleManager bundles = SceneBuilder.Add<AssetBundleManager>();
            List<string> seen = new List<string>();
            System.Action<string, Object> onLoaded = (id, asset) => seen.Add(id + ":" + (asset == null ? "null" : asset.name));
            System.Action<string, Object> onDropped = (id, asset) => seen.Add("dropped");

            Assert.True(bundles.IsBundlePackaged("TitleScreenArt"));
            bundles.LoadAsset<GameObject>("TitleScreenArt", onLoaded);
            Assert.Equal(new[] { "TitleScreenArt:TitleScreenArt" }, seen);

            bundles.LoadAsset<Object>("NotShipped", onLoaded, null);
            bundles.LoadAsset<Object>("NotShipped", onDropped, null);
            bundles.UnregisterRequest("NotShipped", onDropped, null);
            Assert.Single(seen);
            EngineLoop.Frame();
            Assert.Equal(new[] { "TitleScreenArt:TitleScreenArt", "NotShipped:null" }, seen);
        }

        [Fact]
        public void HeartbeatBeatsOncePerSecond()
        {
            SceneBuilder.StartApp();
            int beats = 0;
            App.Instance.Heartbeat.OnHeartbeatPerSecond += () => beats++;

            EngineLoop.Run(3.5f);

            Assert.Equal(3, beats);
        }
    }
}
