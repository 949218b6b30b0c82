/*
 * Runs the app without a device. It points the tunables at a local JSON file, creates the BejApp
 * root and pumps EngineLoop frames until the tunables arrive or five seconds pass. It then builds
 * a terms-of-service dialog by hand, moves its age slider and continues with NextScene set to
 * Title. The sceneLoaded handler builds the title objects and home menu when Title loads, and
 * prints the level's title and goals when the level scene loads. The static menu, connect and
 * invite fields are set only by BuildTitle, so Main reads them only after Title has had frames to
 * load. Private serialized fields are wired through reflection.
 */
using System;
using System.Reflection;
using Bejeweled;
using Bejeweled.impl;
using Bejeweled.Persistence;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The host: creates the app's root object, builds the scenes it shows (the terms of service, then the title
    /// with its home menu, then the level), runs the engine loop, delivers a few clicks and prints what the app shows.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Set by BuildTitle when Title loads and null until then, so the clicks in Main rely on
        /// the earlier Run calls having loaded that scene.
        /// </summary>
        private static HomeMenu menu;
        /// <summary>
        /// A child of the home menu object; Main prints its active state before and after the
        /// connect click.
        /// </summary>
        private static GameObject connect;
        private static GameObject invite;

        public static void Main()
        {
            // The tunables are read from the document shipped beside the program, not from the network.
            LocalPlayerSettings.SetTestUserTag(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "Tunables.json"));
            // App.Instance is read after the wait loop, so the root component is created before
            // any frame runs.
            new GameObject("App").AddComponent<BejApp>();
            // The document is read in the background: frames run until it is in (at most five seconds).
            System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
            // Stops on whichever comes first, data present or five seconds elapsed; after a
            // timeout the run still goes on and the print below shows False.
            while (!ServerSideTunablesManager.Instance.HasOnlineData() && clock.Elapsed < TimeSpan.FromSeconds(5))
            {
                EngineLoop.Frame();
                // The sleep lets real time pass between frames, so the stopwatch limit is measured
                // against wall-clock time.
                System.Threading.Thread.Sleep(2);
            }

            Console.WriteLine("App initialized: " + App.Instance.IsInitialized);
            Console.WriteLine("Player id: " + GamePersistableManager.PlayerID.StringValue);
            Console.WriteLine("Tunables loaded: " + ServerSideTunablesManager.Instance.HasOnlineData());

            // Registered before the dialog continues, so the Title load that follows is seen.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                Console.WriteLine("-- Scene " + scene.name);
                if (scene.name == "Title")
                {
                    // Runs on every Title load and overwrites the static menu, connect and invite
                    // fields each time.
                    BuildTitle();
                }
                else if (scene.name == SceneNavigator.LevelScene)
                {
                    Console.WriteLine("Level: " + App.SceneNavigator.CurrentLevel.Title() + ". " + App.SceneNavigator.CurrentLevel.GenerateGoalsAndLimitsString());
                }
            };

            // The terms of service: the player slides to an age and continues.
            new GameObject("Dialogs").AddComponent<DialogManager>();
            ToSAcceptanceDialog terms = ToSAcceptanceDialog.Create(TermsPrefab(), () => Console.WriteLine("Terms accepted")).GetComponent<ToSAcceptanceDialog>();
            Slider slider = (Slider)Get(terms, "userAgeSlider");
            // Hooks the dialog's handler onto the slider, so setting value below drives the age
            // update the way scene wiring would.
            slider.onValueChanged.AddListener(value => terms.OnSliderValueChanged());
            // One frame lets the dialog start before its description text is read.
            EngineLoop.Frame();
            Console.WriteLine("Terms: " + terms.txtDescription.text);
            // A fractional value, so the printed age shows how the dialog turns it into a whole
            // age.
            slider.value = 24.6f;
            Console.WriteLine("Age " + terms.txtUserAge.text + ", " + terms.txtContinueEnabled.text + " enabled: " + terms.ButtonActive.activeSelf);
            terms.OnContinueClicked();
            // Gives the continue step time to finish before the saved flag is read.
            EngineLoop.Run(0.3f);
            Console.WriteLine("Saved TOSAccepted = " + PlayerPrefs.GetString("TOSAccepted"));

            // The title: its sequence runs, then the home menu shows; the player connects and plays.
            EngineLoop.Run(1.1f);
            Console.WriteLine("Home menu: connect " + connect.activeSelf + ", invite " + invite.activeSelf);
            // The next print shows how the connect click changed the connect and invite objects.
            menu.OnFacebookConnectClick();
            Console.WriteLine("After Connect: connect " + connect.activeSelf + ", invite " + invite.activeSelf);
            // The one-second run that follows is longer than the 0.5 s Exit clip set in
            // BuildTitle.
            menu.OnPlayButtonClick();
            EngineLoop.Run(1f);
        }

        /// <summary>
        /// Builds the dialog inactive, so its component's startup does not run on the template.
        /// Each UI reference is a named child that starts in the dialog's opening state, with the
        /// grey Continue shown and the live one hidden.
        /// </summary>
        private static GameObject TermsPrefab()
        {
            GameObject prefab = new GameObject("Terms");
            prefab.SetActive(false);
            ToSAcceptanceDialog terms = prefab.AddComponent<ToSAcceptanceDialog>();
            terms.NextScene = "Title";
            terms.ButtonActive = Child(prefab, "Continue", false);
            terms.ButtonInactive = Child(prefab, "ContinueGray", true);
            terms.LoadingString = Child(prefab, "Loading", false);
            terms.connectionErrorPopUp = Child(prefab, "ErrorPopUp", false);
            terms.buttonTryAgain = Child(prefab, "TryAgain", false);
            terms.buttonTryAgainInactive = Child(prefab, "TryAgainGray", false);
            terms.txtUserAge = Child(prefab, "Age", true).AddComponent<Text>();
            terms.txtDescription = Child(prefab, "Description", true).AddComponent<Text>();
            terms.txtContinueEnabled = Child(prefab, "ContinueText", true).AddComponent<Text>();
            terms.txtContinueDisabled = Child(prefab, "ContinueGrayText", true).AddComponent<Text>();
            Set(terms, "userAgeSlider", Child(prefab, "AgeSlider", true).AddComponent<Slider>());
            return prefab;
        }

        /// <summary>
        /// Rebuilds the title's managers and home menu on every Title load. The menu stays inactive
        /// while its fields are wired, and HomeMenuLoader then enables it. Animator.ClipLengths and
        /// Animator.Events are static tables, so the Exit settings apply to every Animator.
        /// </summary>
        private static void BuildTitle()
        {
            new GameObject("Dialogs").AddComponent<DialogManager>();
            new GameObject("Hud").AddComponent<Hud>();
            UIButtonEnterGame start = new GameObject("TouchToStart").AddComponent<UIButtonEnterGame>();
            GameObject menuObject = new GameObject("HomeMenu");
            // Inactive, so HomeMenu's startup waits until all the fields below are set.
            menuObject.SetActive(false);
            menu = menuObject.AddComponent<HomeMenu>();
            Animator animator = menuObject.AddComponent<Animator>();
            Animator.ClipLengths["Exit"] = 0.5f;
            Animator.Events["Exit"] = "OnExitFinished";
            connect = Child(menuObject, "Connect", true);
            invite = Child(menuObject, "Invite", true);
            GameObject settings = new GameObject("Settings");
            settings.SetActive(false);
            Set(menu, "SettingsDialogPrefab", settings);
            Set(menu, "Animator", animator);
            Set(menu, "StartButton", start);
            // The Connect child serves both as the button and as the object the menu toggles.
            Set(menu, "FacebookConnectButton", connect.AddComponent<Button>());
            Set(menu, "FacebookConnectObject", connect);
            Set(menu, "InviteFriendsButton", invite);
            HomeMenuLoader loader = new GameObject("HomeMenuLoader").AddComponent<HomeMenuLoader>();
            Set(loader, "homeMenu", menu);
            // Called last, once every reference is in place.
            loader.EnableHomeMenu();
        }

        /// <summary>
        /// Passing false to SetParent keeps local coordinates. The active flag is the child's own,
        /// so a child can report active while its parent is inactive.
        /// </summary>
        private static GameObject Child(GameObject parent, string name, bool active)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            child.SetActive(active);
            return child;
        }

        // The scene loader's part: serialized fields, private ones included.
        private static void Set(object target, string field, object value)
        {
            // GetField returns null when the runtime type declares no such instance field, and
            // then SetValue throws NullReferenceException. Private fields inherited from a base
            // class are not found either.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        private static object Get(object target, string field)
        {
            // Follows the same lookup rules as Set, so a missing field throws here too.
            return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
        }
    }
}
