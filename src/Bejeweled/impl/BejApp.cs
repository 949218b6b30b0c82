/*
 * Sets up the app once, in Awake, on a root object kept across scene loads. It registers itself as
 * App.Instance, builds the services and components, and starts persistence with local storage,
 * then the tunables and kill switches.
 */
using Bejeweled.Bundles;
using Bejeweled.Events;
using Bejeweled.Meta;
using Bejeweled.Persistence;
using Bejeweled.Platform;
using LanroNix.Audio;
using UnityEngine;

namespace Bejeweled.impl
{
    /// <summary>
    /// The app's start: the root object kept across scenes. In Awake it becomes App.Instance,
    /// creates the services, starts the persistence, the tunables and the kill switches, and then
    /// reports itself initialized.
    /// </summary>
    public class BejApp : MonoBehaviour, IApp
    {
        private const string SSTEnvironment = "Production";
        private const string SSTGameName = "match3";
        private const string SSTPlatform = "android";
        private const string SSTVersion = "1.0.0";

        public bool IsInitialized { get; private set; }

        public EventManager EventManager { get; private set; }

        public Heartbeat Heartbeat { get; private set; }

        public ILocalPlayer LocalPlayer { get; private set; }

        public ILocalizer Localizer { get; private set; }

        public PlugIns PlugIns { get; private set; }

        void Awake()
        {
            // Assigned before any service is created, so App.Instance is already set while they
            // are built.
            App.Instance = this;
            DontDestroyOnLoad(gameObject);

            EventManager = new EventManager();
            Localizer = new Localizer();
            PlugIns = PlugIns.Instance;
            Heartbeat = gameObject.AddComponent<Heartbeat>();
            gameObject.AddComponent<AssetBundleManager>();
            gameObject.AddComponent<BackButton>().enabled = false;
            App.SceneNavigator = gameObject.AddComponent<SceneNavigator>();
            App.SoundManager = new SoundManager();
            App.Platform = new GamePlatform();

            // The storage is registered before Initialize, and LocalPlayer is created after it, so
            // the manager starts with its storage in place.
            GamePersistableManager.RegisterStorage(new LocalPersistableStorage());
            GamePersistableManager.Initialize();
            LocalPlayer = new LocalPlayer();

            // Configure receives the fixed environment, game, platform and version before
            // Instance.Initialize runs.
            ServerSideTunablesManager.Configure(SSTEnvironment, SSTGameName, SSTPlatform, SSTVersion);
            ServerSideTunablesManager.Instance.Initialize();
            KillSwitchService.Instance.Initialize();

            // Set only after every step above has run; an exception earlier in Awake leaves it
            // false.
            IsInitialized = true;
        }
    }
}
