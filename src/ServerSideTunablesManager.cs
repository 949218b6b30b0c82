/*
 * Unity singleton that owns the tunables pipeline. It builds the download URL from the configured
 * environment, game, platform and version, or from a test user tag. It wraps a CustomURLGatsClient
 * in a GatsSSTProvider and serves typed lookups through it. When downloaded data arrives, it
 * reverts every earlier reflection injection, re-injects all keys through the registered
 * injectors, and then raises changed. Configure must run before Initialize, which does its work
 * only once per instance.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using LanroNix.Utilities;
using System.Globalization;

public class ServerSideTunablesManager : MonoBehaviour, IValueProvider
{
    /// <summary>
    /// GetSSTURL replaces each brace token; {TESTPATH} becomes "/test" only when a remote test user
    /// tag is in use.
    /// </summary>
    private const string URL_FORMAT = "https://{GAMENAME}-{ENV}.tunables-host.example/sst{TESTPATH}/sst-v2-{PLATFORM}-{VERSION}.json";

    private static ServerSideTunablesManager _instance;
    private static string Environment;
    private static string GameName;
    private static string Platform;
    private static string Version;

    private ISSTProvider provider;
    private GatsSSTProvider baseProvider;
    private ABTestIterable splitTestProvider;
    
    private SSTInjectionManager injectionManager = new SSTInjectionManager();
    private bool textEntryComplete = true;

    private bool initialized;

    private bool dataChangedWasCalled;

    /// <summary>
    /// Once true, it stays true, and later checks no longer ask the provider.
    /// </summary>
    private bool memoizedHasOnlineData;

    public string testGroupsReadOnly;
    public List<string> sstVariablesReadOnly;
    public string sstURLReadOnly;

    private static Func<bool> dab;

    public ServerSideTunablesManager()
    {
    }

    public event Action changed;

    // Swrve initialization is owned outside of this framework.
    // We utilize this delegate to stub out calls to swrve for unit tests.
    
    /*
     * GatsClient user tags allow players to receive server-side tunables suited for
     * playtesting - without affecting real players. Each value is represented as a node
     * in Gats. In the url the version is replaced by the user tag.
     */
    public static Func<bool> ShouldUseSWRVE = () => true;

    public static ILog logger = null;

    private static string TestUserTag = string.Empty;
    /// <summary>
    /// An empty tag means no test tag is in use. A tag containing '/' or '\' is treated as a local
    /// file path rather than a remote tag name.
    /// </summary>
    private static bool IsTestUserTagLocal = false;

    public static event Action<string, string> OnGatsClientInitialized;

    SSTInjectionManager SSTInjectionManager
    {
        get { return injectionManager; }
    }

    /// <summary>
    /// First access creates the object and component but does not call Initialize. Initialize must
    /// run before the value getters, because provider is assigned only there.
    /// </summary>
    public static ServerSideTunablesManager Instance
    {
        get
        {
            if (_instance == null)
            {
                CreateInstance();
            }

            return _instance;
        }
    }

    static bool UseTestUserTag
    {
        get { return !string.IsNullOrEmpty(TestUserTag); }
    }

    /// <summary>
    /// Configure the environment, Gats, and SSTs when the game starts up 
    /// </summary>
    /// <param name="environment"> <c>Sprout</c> | <c>UE</c> | <c>Production</c>  </param>
    /// <param name="gameShortName"> Game name that is used to component together our Gats URL String </param>
    /// <param name="platform"> <c>android</c> | <c>iOS</c> | <c>android-opensource</c>  </param>
    /// <param name="version"> Game version </param>
    public static void Configure(string environment, string gameShortName, string platform, string version)
    {
        Environment = environment;
        GameName = gameShortName;
        Platform = platform;
        Version = version;
    }

    /// <summary>
    /// The object is marked to survive scene loads, so the singleton persists across scenes.
    /// </summary>
    public static void CreateInstance()
    {
        if (_instance != null)
        {
            return;
        }

        GameObject newObject = new GameObject("_serverSideTunablesManager");

        DontDestroyOnLoad(newObject);

        _instance = newObject.AddComponent<ServerSideTunablesManager>();
    }

    /// <summary>
    /// Unity's Destroy takes effect later in the frame, so _instance is cleared at once to let
    /// CreateInstance build a fresh object. When the old object's OnDestroy runs later, it sees
    /// that _instance is not itself and leaves the new one alone. Moving the old injection manager
    /// across keeps registered injectors.
    /// </summary>
    public static void ReinitializeInstance(string environment, string gameShortName, string platform, string version)
    {
        SSTInjectionManager manager = null;

        // Clean up O.G. instance
        if (_instance != null)
        {
            // Get old injectors out before we destroy the game object
            // Needed when we change platforms
            manager = _instance.injectionManager;

            Destroy(_instance.gameObject);
            _instance = null;
        }

        Configure(environment, gameShortName, platform, version);

        CreateInstance();

        // Re-add old injectors to the new object
        if (manager != null)
        {
            _instance.injectionManager = manager;
        }
        _instance.Initialize();
    }

    /// <summary>
    /// With no tag, the game, environment, platform and version fill the format, and the test path
    /// is empty. With remote tag "qa", the version slot holds "qa" and the path gains "/test". A
    /// local tag instead becomes a file URL to that path. In every case, the Unix time in seconds
    /// is appended as the query, so each request URL differs.
    /// </summary>
    static string GetSSTURL()
    {
        // It would be really nice if IValueProvider had an adjustable means
        // of asking for the URL so the test provider could implement its own.
        //
        // I'd rather not let this function become a lookup for which of the testing
        // types doesn't actually need a Gats endpoint.

        string url;

        if (UseTestUserTag && IsTestUserTagLocal)
        {
            url = "file://" + TestUserTag;
        }
        else
        {
            url = URL_FORMAT;
            url = url.Replace("{GAMENAME}", GameName);
            url = url.Replace("{ENV}", Environment);
            url = url.Replace("{PLATFORM}", Platform);

            if (UseTestUserTag)
            {
                /*
                 * If we use the tag, the version key should be replaced with the provider path
                 * and the value should match the tag as it exists in Gats.
                 */
                url = url.Replace("{VERSION}", TestUserTag);
                url = url.Replace("{TESTPATH}", "/test");
            }
            else
            {
                /*
                 * if we don't use the tag, the version key should be the actual version we're using.
                 */
                url = url.Replace("{VERSION}", Version);
                url = url.Replace("{TESTPATH}", string.Empty);
            }
        }

        // Append a timestamp to bypass caching
        string unixTimestamp = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds.ToString();

        return url + "?" + unixTimestamp;
    }

    public bool HasOnlineData()
    {
        memoizedHasOnlineData = memoizedHasOnlineData || provider.HasOnlineData();

        return memoizedHasOnlineData;
    }

    /// <summary>
    /// The test tag is read first, because both the URL and the cache file name depend on it.
    /// DataChanged is subscribed before the first client update is queued. The reflection injector
    /// is registered before the online check, so an immediate DataChanged already has it.
    /// </summary>
    public void Initialize()
    {
        if (initialized)
        {
            return;
        }
        initialized = true;

        // set the test user tag, if present
        TestUserTag = LocalPlayerSettings.GetTestUserTag();
        IsTestUserTagLocal = TestUserTag != null && (TestUserTag.Contains("/") || TestUserTag.Contains("\\"));

        string url = GetSSTURL();
        string localFilename;

        if (UseTestUserTag && IsTestUserTagLocal)
        {
            localFilename = "gatsSSTLocalFile.v2.local";
        }
        else
        {
            // With tag "qa" the cache file is "gatsSSTqa.v2.local"; a null or empty tag gives
            // "gatsSST.v2.local". All local-path tags share one cache file.
            localFilename = "gatsSST" + TestUserTag + ".v2.local";
        }

        // create the base provider. Contains "default" values that may be replaced by the SST variants
        baseProvider = new GatsSSTProvider(url, localFilename, logger);

        if (OnGatsClientInitialized != null)
        {
            OnGatsClientInitialized(url, localFilename);
        }
        
        baseProvider.OnGatsDataLoaded += DataChanged;

        //the provider to get the strings from our server or the last downloaded file
        provider = baseProvider;
        
        StartCoroutine(InitialLoadSstValues());

        // our parameter injector
        RegisterVariableInjector(new SSTReflectionInjector());

        if (!HasOnlineData())
        {
            StartCoroutine(WaitForOnlineData());
        }
        else if (OnAllClientsHaveOnlineData != null)
        {
            OnAllClientsHaveOnlineData(false);
            DataChanged();
        }
    }
    public event Action<bool> OnAllClientsHaveOnlineData;

    public void RegisterVariableInjector(IVariableInjector injector)
    {
        SSTInjectionManager.RegisterInjector(injector);
        // If injection has already run once, registering an injector reruns the whole injection so
        // the new injector also gets current values.
        if (dataChangedWasCalled)
        {
            DataChanged();
        }
    }


    // This purpose of this method is to consume the SST keys (which may be suffixed with the split test tags, ex. key@1@myTestBucket)
    // and apply the updated version of the keys with all the split test key tokens stripped off. ex. key
    // Also, we should not call this method if the data we need has not been fetched yet.
    void DataChanged()
    {
        // A null key collection means nothing is loaded, so injection is skipped. Reverting first
        // restores every reflected member, so keys absent from the new data stop overriding those
        // members.
        var changedKeys = baseProvider.GetKeys();

        if (changedKeys == null)
        {
            return;
        }
        dataChangedWasCalled = true;
        SSTReflectionUtil.RevertAllChanges();
        SSTInjectionManager.DataChanged(changedKeys);
        if (changed != null)
        {
            changed();
        }
    }

    // The very first SST call will be guaranteed to be delayed no matter what from gats finishing loading asynchronously.
    IEnumerator InitialLoadSstValues()
    {
        // The first client update is deferred to the end of the first frame, after Initialize and
        // the rest of that frame's code have run.
        yield return new WaitForEndOfFrame();

        baseProvider.client.Update();
    }

    void OnApplicationPause(bool pausing)
    {
        // Returning from a pause starts a fresh client update, so data can refresh after the app
        // resumes.
        if (!pausing)
        {
            baseProvider.client.Update(); // Bypass Standard Gob Updating
        }
    }
    
    void OnApplicationQuit()
    {
        SSTReflectionUtil.RevertAllChanges();
    }

    /// <summary>
    /// Polls once a second. The PlayerPrefs marker makes the argument true only the first time this
    /// wait completes on the device, and false ever after.
    /// </summary>
    IEnumerator WaitForOnlineData()
    {
        while (!provider.HasOnlineData())
        {
            yield return new WaitForSeconds(1F);
        }

        bool firstTimeCalled = true;
        if (PlayerPrefs.HasKey("allClientsLoadedOnlineDataOnce"))
        {
            firstTimeCalled = false;
        }

        if (OnAllClientsHaveOnlineData != null)
        {
            OnAllClientsHaveOnlineData(firstTimeCalled);
        }

        PlayerPrefs.SetString("allClientsLoadedOnlineDataOnce", "true");
    }

    void OnDestroy()
    {
        //unregister at events
        if (baseProvider != null)
        {
            baseProvider.OnGatsDataLoaded -= DataChanged;
        }

        // provider is the GatsSSTProvider here, so its OnDestroy detaches the client's load
        // handler.
        if (provider != null)
        {
            provider.OnDestroy();
        }

        if (_instance == this) _instance = null;
    }

    public bool HasKey(string key)
    {
        return provider.HasKey(key);
    }

    public string GetStringProperty(string key, string defaultValue)
    {
        return provider.GetStringProperty(key, defaultValue);
    }

    public int GetIntProperty(string key, int defaultValue)
    {
        return provider.GetIntProperty(key, defaultValue);
    }

    public float GetFloatProperty(string key, float defaultValue)
    {
        return provider.GetFloatProperty(key, defaultValue);
    }

    public bool GetBoolProperty(string key, bool defaultValue)
    {
        return provider.GetBoolProperty(key, defaultValue);
    }

    /// <summary>
    /// Gets the DateTimeProperty from SST. If the property is not found or it fails to parse a date time, it will return the defaultValue.
    /// </summary>
    public DateTime GetDateTimeProperty(string key, DateTime defaultValue)
    {
        DateTime parsedDateTime;
        // A missing key yields an empty string, which fails to parse and returns the default.
        // Parsing uses the invariant culture, so month and day order does not follow the device
        // locale.
        var dateString = provider.GetStringProperty(key, string.Empty);
        if (DateTime.TryParse(dateString, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedDateTime))
        {
            return parsedDateTime;
        }
        else
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// Gets the OfferString if exists. NOTE: this call does not check Test Groups.
    /// </summary>
    /// <param name="offerKey">Offer key.</param>
    public string GetOfferString(string offerKey)
    {
        // For offerKey "x", this reads key "offer-x", with null as the default.
        return GetStringProperty("offer-" + offerKey, null);
    }

    /// <summary>
    /// Returns "unavailable" without online split-test data and "notAssigned" when there are no
    /// assignments. Returns "controlOnly" when every group is control. Otherwise it joins the
    /// non-control test-group pairs with '_', after removing '@' and spaces; test "t 2" in group
    /// "c" becomes "t2-c".
    /// </summary>
    public string GetTestAssignmentSummaryString()
    {
        string testString = "unavailable";

        if (splitTestProvider != null && splitTestProvider.HasOnlineData())
        {
            var groupAssignments = splitTestProvider.GetGroupAssignments();
            bool isEmpty = true;
            testString = "notAssigned";
            for (int i = 0, count = groupAssignments.Count; i < count; ++i)
            {
                var assignment = groupAssignments[i];

                if (assignment.GroupName == ABTestAssignment.Control)
                {
                    // Control test groups are not variables except for naming, skip them.
                    continue;
                }
                else if (isEmpty)
                {
                    testString = string.Empty;
                }
                else
                {
                    testString += "_";
                }
                isEmpty = false;
                string testGroup = assignment.TestName + "-" + assignment.GroupName;

                // We could also use a regex, but a quick character removal should be faster on a string of this length.
                testString += testGroup.Replace("@", string.Empty).Replace(" ", string.Empty);
            }

            if (isEmpty && groupAssignments.Count > 0)
            {
                testString = "controlOnly";
            }
        }

        return testString;
    }

    /// <summary>
    /// Sets the flag indicating that the keyboard is up and text is being entered.
    /// </summary>
    public void PopTestUserTagInput()
    {
        textEntryComplete = false;
    }

    /// <summary>
    /// The tag is cleared both in memory and in saved settings before the rebuild, because
    /// Initialize reads the tag back from saved settings and would otherwise reload it.
    /// </summary>
    public void ClearTestUserTag()
    {
        TestUserTag = string.Empty;
        IsTestUserTagLocal = false;
        LocalPlayerSettings.SetTestUserTag(TestUserTag);
        // recreate the provider and load the default instead
        // Redundant ReinitializeInstance args on purpose here.

        ReinitializeInstance(Environment, GameName, Platform, Version);
    }


    public string GetTestUserTag()
    {
        return TestUserTag;
    }

    /// <summary>
    /// Only stores the tag; the URL and cache file change after the next reinitialize, when
    /// Initialize reads the tag back from saved settings.
    /// </summary>
    public void SetTestUserTag(string newTag)
    {
        TestUserTag = newTag;
        LocalPlayerSettings.SetTestUserTag(newTag);
    }
}
