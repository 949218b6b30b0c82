/*
 * Tests drive the app through a scripted engine loop. Each test starts from EngineLoop.Reset,
 * builds objects with SceneBuilder, and moves time on only by calling EngineLoop.Frame, so asserts
 * before and after a Frame show what happens at once and what waits for the next frame. They check
 * that starting the app gives static accessors the same services the instance holds. They also
 * check that dialogs start a frame late, that navigation raises LevelLoaded after the load frame
 * but LevelUnloaded at once, that the back key closes only the top dialog, and how EventManager
 * delivers events.
 */
using System.Collections.Generic;
using Bejeweled;
using Bejeweled.Content;
using Bejeweled.Events;
using Bejeweled.impl;
using Bejeweled.Meta;
using Bejeweled.Persistence;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The app's start, its dialogs and navigation, and the services they rest on.</summary>
    public class AppTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this reset runs before each test and no
        /// test sees loop state left by another.
        /// </summary>
        public AppTests()
        {
            EngineLoop.Reset();
        }

        /// <summary>
        /// Records in Start that the engine called it, so a test can see on which frame a shown
        /// dialog starts.
        /// </summary>
        private class ProbeDialog : Dialog
        {
            public bool started;

            void Start()
            {
                started = true;
            }
        }

        /// <summary>
        /// Events with no data; the derived type lets the event test show that a base-type listener
        /// is not called for a derived event.
        /// </summary>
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
            // An unknown key is returned as given, not as null or an error.
            Assert.Equal("NoSuchString", App.Localizer.GetLocalizedString("NoSuchString"));
            // The back button starts disabled, which the back-key test relies on.
            Assert.False(app.GetComponent<BackButton>().enabled);
            Assert.Same(App.Instance.LocalPlayer, App.LocalPlayer);
            Assert.NotNull(App.LocalPlayer.Profile);
            string playerID = GamePersistableManager.PlayerID.StringValue;
            Assert.False(string.IsNullOrEmpty(playerID));
            Assert.Equal(playerID, UnityPlatform.StaticUnityPlatform.Get().GetLocalUID());
            // Initialized tunables answer (before Initialize they have no provider and throw).
            Assert.False(ServerSideTunablesManager.Instance.HasKey("NoSuchTunable"));

            // One frame lets the app's start-of-frame work run before the map scene loads, and the
            // next lets the load finish; comparing with != uses the engine's equality, which
            // treats a destroyed object as null, so this shows the app outlived the scene change.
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

            // ShowDialog returns an active instance parented under the manager, whose Start only
            // runs on the next Frame, as in the engine.
            GameObject first = manager.ShowDialog(prefab.gameObject);
            Assert.True(first.activeInHierarchy);
            Assert.Same(manager.transform, first.transform.parent);
            Assert.False(first.GetComponent<ProbeDialog>().started);
            EngineLoop.Frame();
            Assert.True(first.GetComponent<ProbeDialog>().started);

            GameObject second = manager.ShowDialog(prefab.gameObject, null);
            // The second dialog sits after the first among the manager's children, at sibling
            // index 1.
            Assert.Equal(1, second.transform.GetSiblingIndex());
            manager.CloseAllDialogs();
            // Closing destroys the dialogs, and the engine applies destruction only at the end of
            // a frame, so the null checks come after Frame.
            EngineLoop.Frame();
            Assert.True(first == null);
            Assert.True(second == null);
            // A null prefab gives null rather than an exception.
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

            // GoToLevel sets CurrentLevel at once, but the scene load, and with it LevelLoaded,
            // waits for the next frame; the listener reads the active scene name, so by then the
            // level scene is active.
            App.SceneNavigator.GoToLevel(level);
            Assert.Same(level, App.SceneNavigator.CurrentLevel);
            Assert.Empty(seen);
            EngineLoop.Frame();
            Assert.Equal(new[] { "loaded Level" }, seen);

            // GoToMap clears CurrentLevel and raises LevelUnloaded at once, while the map scene
            // becomes active only after the following frame.
            App.SceneNavigator.GoToMap();
            Assert.Null(App.SceneNavigator.CurrentLevel);
            Assert.Equal(new[] { "loaded Level", "unloaded" }, seen);
            EngineLoop.Frame();
            Assert.Equal(SceneNavigator.MapScene, SceneManager.ActiveScene.name);
            Assert.True(app != null);
        }

        [Fact]
        public void BackKeyClosesTheTopDialogOnlyWhenEnabled()
        {
            BejApp app = SceneBuilder.StartApp();
            DialogManager manager = SceneBuilder.Add<DialogManager>();
            ProbeDialog prefab = SceneBuilder.Add<ProbeDialog>("Prefab", active: false);
            GameObject bottom = manager.ShowDialog(prefab.gameObject);
            GameObject top = manager.ShowDialog(prefab.gameObject);

            // With the BackButton still disabled, as it is after start, Escape leaves the top
            // dialog open.
            EngineLoop.QueueKey(KeyCode.Escape);
            EngineLoop.Frame();
            Assert.True(top != null);

            // Once enabled, one Escape closes only the dialog shown last; the one beneath stays.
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
            // Registering first a second time adds nothing: had it counted, the snapshot taken by
            // the first send would have called it again after second.
            events.RegisterListenerForEvent(first);
            events.RegisterListenerForEvent<DerivedEvent>(e => seen.Add("derived"));

            // Trace: the listeners are first, second; second removes first and adds third, but the
            // send runs over the list as it stood, so third is not called and the result is first,
            // second.
            events.SendEvent(new BaseEvent());
            Assert.Equal(new[] { "first", "second" }, seen);

            seen.Clear();
            // The generic overload sends a new BaseEvent; the list is now second, third, in the
            // order they were added.
            events.SendEvent<BaseEvent>();
            Assert.Equal(new[] { "second", "third" }, seen);

            seen.Clear();
            // Removing a listener that was never registered is harmless; the DerivedEvent reaches
            // only its own type's listener, so third, still registered for BaseEvent, is not
            // called.
            events.UnregisterListenerForEvent(second);
            events.UnregisterListenerForEvent<LevelLoaded>(e => { });
            events.SendEvent(new DerivedEvent());
            Assert.Equal(new[] { "derived" }, seen);
        }
    }
}
