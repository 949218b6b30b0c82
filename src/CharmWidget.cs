/*
 * Displays one charm by loading its prefab from an asset bundle, instantiating it under this
 * widget and scaling it to fill the widget's rect. SetCharm by name resolves the name through
 * CharmList and calls SetCharm by description, which cancels any pending load and starts a new
 * one; OnCharmAssetLoaded then replaces the shown charm, loads its sound bank once per description
 * and plays queued sound events. Static dictionaries shared by all widgets count how many widgets
 * hold each description, so a bank is unloaded only when that count reaches zero. A separate
 * static path, DownloadAllCharms, requests every charm bundle, tracks overall progress and raises
 * a completion or a fail-fast failure event; after such a failure SetCharm loads nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Bejeweled;
using Bejeweled.Bundles;
using Bejeweled.Events;
using LanroNix.Audio;

public class CharmWidget : MonoBehaviour
{
    // PROPERTIES
    public CharmDescription CharmDesc { get; set; }

    // VARIABLES
    [SerializeField]
    private bool supressAnimationsForLowLOD;
    [SerializeField]
    private GameObject placeholderGraphic;

    /// <summary>
    /// The instantiated charm; null while loading or empty, and used by most methods as the test
    /// for whether a charm is shown.
    /// </summary>
    private GameObject charmObject = null;

    [SerializeField]
    private Color lockedColor;
    /// <summary>
    /// Kept so a charm that finishes loading later still gets the locked tint from
    /// UpdateLockedVisuals.
    /// </summary>
    private bool showAsLocked;

    /// <summary>
    /// Description whose bundle request is outstanding; it holds one usage count until the load
    /// ends, when it becomes CharmDesc, or is cancelled and released.
    /// </summary>
    private CharmDescription loadingCharmDesc = null;

    /// <summary>
    /// Sound events requested before the charm object existed; played on this widget's GameObject
    /// once the load completes, and dropped on each new SetCharm by description.
    /// </summary>
    private readonly List<string> pendingSoundEvents = new List<string>();
    private TextAsset audioAsset = null;
    /// <summary>
    /// Zero means no aux send, and SendCharmToAudioAux returns early in that case.
    /// </summary>
    private uint audioAuxSend = 0;

    static int charmsAssetRequestsInFlight = 0;   // Count of active in flight charm asset requests. This can be inaccurate in certain cases and should be viewed more as a heuristic
    /// <summary>
    /// Counts only per-widget load responses with a null resource; HaveAnyCharmsDownloadFailed
    /// reads it.
    /// </summary>
    static int charmsAssetRequestsFailed = 0;
    /// <summary>
    /// Successful responses in the current DownloadAllCharms run; reaching the CharmList item count
    /// raises OnAllCharmsDownloadComplete.
    /// </summary>
    static int charmAssetRequestSuccess = 0;
    static float currentProgress = 0;
    /// <summary>
    /// Set by the first null response in a download-all run; later responses are then ignored and
    /// SetCharm stops loading.
    /// </summary>
    static bool charmsDownloadFailure = false;
    static bool charmsDownloadHappened = false;
    /// <summary>
    /// Number of widgets currently loading or showing each description; entries fall to zero but
    /// are never removed.
    /// </summary>
    private static readonly Dictionary<CharmDescription, int> charmDataUsageCounters = new Dictionary<CharmDescription, int>();
    /// <summary>
    /// Whether a description's sound bank is loaded; unloading sets it false and keeps the entry.
    /// </summary>
    private static readonly Dictionary<CharmDescription, bool> soundBanksLoaded = new Dictionary<CharmDescription, bool>();
    /// <summary>
    /// The bank loaded for each description, whichever widget loaded it.
    /// </summary>
    private static readonly Dictionary<CharmDescription, TextAsset> soundBankAssets = new Dictionary<CharmDescription, TextAsset>();
    /// <summary>
    /// Highest progress seen per concept ID in the current download-all run, averaged into
    /// currentProgress.
    /// </summary>
    private static readonly Dictionary<string, float> allCharmProgress = new Dictionary<string, float>();

    public static event Action OnAllCharmsDownloadComplete;
    public static event Action OnAllCharmsDownloadFailure;

    public static bool AreCharmsDownloading()
    {
        return charmsAssetRequestsInFlight > 0;
    }

    public static bool HaveAnyCharmsDownloadFailed()
    {
        return charmsAssetRequestsFailed > 0;
    }

    public static bool HasCharmsDownloadHappened()
    {
        return charmsDownloadHappened;
    }

    private void Awake()
    {
        CharmDesc = null;
        // Paired with the unregister at the end of OnDestroy.
        App.Instance.EventManager.RegisterListenerForEvent<IslandMoved>(OnIslandMoved);
    }

    private void OnIslandMoved(IslandMoved eventData)
    {
        // Moving islands can change what state loading operations should be in
        CancelLoadingCharm();
        ClearCharm();
    }

    /// <summary>
    /// Releases the charm only when the local tag is empty or its first entry names a different
    /// charm; e.g. with tag ["A"], a widget showing A keeps its usage and bundle, while one showing
    /// B releases them.
    /// </summary>
    private void OnDestroy()
    {
        List<string> charmNames = SocialTrackedData.instance.GetCharmTag(null);
        // Protecting against cached data in CharmList
        if (charmNames == null || charmNames.Count == 0 || string.IsNullOrEmpty(charmNames[0]))
        {
            if (CharmDesc != null)
            {
                CancelLoadingCharm();
                ClearCharm();
            }
        }
        else
        {
            if (CharmDesc != null && charmNames[0] != null &&
                !string.Equals(charmNames[0], CharmDesc.name))
            {
                CancelLoadingCharm();
                ClearCharm();
            }
        }
        App.Instance.EventManager.UnregisterListenerForEvent<IslandMoved>(OnIslandMoved);
    }

    /// <summary>
    /// Cancels the previous request first so a widget holds at most one pending load; a null charm
    /// leaves it with none.
    /// </summary>
    private void StartLoadingCharm(CharmDescription charm)
    {
        CancelLoadingCharm();

        loadingCharmDesc = charm;
        if (charm == null)
        {
            return;
        }

        // Counted at request time, so a bank loaded by another widget for the same description
        // stays loaded while this load is pending.
        ModifyUsageCounter(loadingCharmDesc, 1);

        string bundleId = GetConceptId(loadingCharmDesc);
        AssetBundleManager.Instance.LoadAsset<UnityEngine.Object>(bundleId, OnCharmAssetLoaded, null);

        charmsAssetRequestsInFlight += 1;
    }

    /// <summary>
    /// Undoes StartLoadingCharm step for step: releases the usage, unregisters the callback and
    /// lowers the in-flight count; does nothing when no load is pending.
    /// </summary>
    private void CancelLoadingCharm()
    {
        if (loadingCharmDesc != null)
        {
            DecrementUsageCounter(loadingCharmDesc);

            string bundleId = GetConceptId(loadingCharmDesc);
            AssetBundleManager.Instance.UnregisterRequest(bundleId, OnCharmAssetLoaded, null);

            charmsAssetRequestsInFlight -= 1;
            loadingCharmDesc = null;
        }
    }

    /// <summary>
    /// Bundle key for per-widget loads; the base class uses the large concept ID.
    /// </summary>
    protected virtual string GetConceptId(CharmDescription desc)
    {
        return desc.largeConceptID;
    }

    /// <summary>
    /// Acts only when a charm object exists; a pending load is handled by CancelLoadingCharm, which
    /// is why callers pair the two.
    /// </summary>
    public void ClearCharm()
    {
        if (charmObject != null)
        {
            DecrementUsageCounter(CharmDesc);

            AssetBundleManager.Instance.UnloadAsset(CharmDesc.largeConceptID);

            Destroy(charmObject);
            charmObject = null;
            CharmDesc = null;
        }
    }

    public void SetCharm(string charmName)
    {
        if (GetAllCharmsDownloadFailure())
        {
            return;
        }

        // A single space is treated as an empty slot: the placeholder is hidden and the widget
        // emptied without a lookup.
        if (charmName == " ")
        {
            if (placeholderGraphic != null)
            {
                placeholderGraphic.SetActive(false);
            }
            CancelLoadingCharm();
            ClearCharm();
            return;
        }

        CharmList charmList = CharmList.instance;
        // A missing list, an unknown name and a null entry all end in ClearCharm with nothing
        // loaded.
        if (charmList == null || charmList.ItemsByName == null)
        {
            ClearCharm();
            return;
        }

        if (!charmList.ItemsByName.ContainsKey(charmName))
        {
            ClearCharm();
            return;
        }

        CharmDescription charm = charmList.ItemsByName[charmName];
        if (charm == null)
        {
            ClearCharm();
            return;
        }

        SetCharm(charm);
    }

    public void SetCharm(CharmDescription charm)
    {
        // After a download-all failure the description is stored without loading, so OnClick still
        // reports it and PlaySoundEvent queues sounds for it.
        if (GetAllCharmsDownloadFailure())
        {
            CharmDesc = charm;
            return;
        }
        
        // Queued sounds belong to the previous request, so they are dropped before any new load.
        pendingSoundEvents.Clear();

        if (charm == null)
        {
            CancelLoadingCharm();
            ClearCharm();
            return;
        }
        StartLoadingCharm(charm);
    }

    /// <summary>
    /// The in-flight count drops on every response, including failed or non-GameObject ones; those
    /// also end the load, so a later cancel does not release it again.
    /// </summary>
    void OnCharmAssetLoaded(string receivedConceptID, UnityEngine.Object charmResource)
    {
        charmsAssetRequestsInFlight -= 1;

        if (charmResource == null)
        {
            // Only this branch raises the static failure count; a non-GameObject resource below
            // just ends the load.
            charmsAssetRequestsFailed += 1;
            DecrementUsageCounter(loadingCharmDesc);
            loadingCharmDesc = null;
            return;
        }

        GameObject loadedCharm = charmResource as GameObject;
        if (loadedCharm == null)
        {
            DecrementUsageCounter(loadingCharmDesc);
            loadingCharmDesc = null;
            return;
        }
        
        // Make sure we don't have an old charm around
        ClearCharm();

        // The pending description becomes the shown one; the usage count taken in
        // StartLoadingCharm carries over and is released later by ClearCharm.
        CharmDesc = loadingCharmDesc;
        loadingCharmDesc = null;

        if (placeholderGraphic != null)
        {
            placeholderGraphic.SetActive(false);
        }

        try
        {
            // If instantiation throws, the method returns with CharmDesc set but no charm object,
            // so scaling, audio and queued sounds are skipped.
            charmObject = Instantiate(loadedCharm);
            charmObject.transform.SetParent(transform, false);
        }
        catch (Exception)
        {
            Debug.LogWarning(string.Format("CHARMERROR instantiating charm prefab: NAME = [{0}] concept = [{1}]", loadedCharm.name, receivedConceptID));
            return;
        }

        UpdateScale();
        UpdateLockedVisuals();

        // The bank is loaded once per description across all widgets; its asset is stored
        // statically so whichever widget drops the last usage can unload it.
        if (!GetSoundBanksLoaded(CharmDesc))
        {
            AudioAssetReference audioRef = loadedCharm.GetComponent<AudioAssetReference>();
            if (audioRef != null && audioRef.audioAsset != null)
            {
                audioAsset = audioRef.audioAsset;
                SoundManager.GetSoundBankManager().LoadSoundBankFromAssetBundle(audioAsset);
                soundBanksLoaded[CharmDesc] = true;
                soundBankAssets[CharmDesc] = audioAsset;
            }
        }

        // On low-performance hardware, widgets configured for it freeze the charm by disabling
        // every Animator beneath it.
        if (supressAnimationsForLowLOD && (PerfCaps)App.Platform.HardwareDevice.PerfCaps == PerfCaps.Low)
        {
            Animator[] animatorComponents = charmObject.GetComponentsInChildren<Animator>();
            for (int i = 0; i < animatorComponents.Length; i++)
            {
                animatorComponents[i].enabled = false;
            }
        }
        
        // Play any pending audio events
        for (int i = 0; i < pendingSoundEvents.Count; i++)
        {
            var ev = pendingSoundEvents[i];
            App.SoundManager.PlaySoundEvent(ev, gameObject);
        }
        pendingSoundEvents.Clear();

        // Passes whether this widget is active and enabled as the aux state; nothing is sent when
        // no aux was set.
        SendCharmToAudioAux(this.isActiveAndEnabled);
    }

    /// <summary>
    /// Releases one usage and unloads the bank when the count reaches zero; e.g. two widgets
    /// showing one charm go 2 to 1, keeping the bank, then 1 to 0, unloading it.
    /// </summary>
    void DecrementUsageCounter(CharmDescription charmDesc)
    {
        if (charmDesc != null)
        {
            ModifyUsageCounter(charmDesc, -1);

            if (GetCharmUsageCounter(charmDesc) == 0)
            {
                if (GetSoundBanksLoaded(charmDesc))
                {
                    SoundManager.GetSoundBankManager().UnloadSoundBankFromAssetBundle(soundBankAssets[charmDesc]);

                    soundBanksLoaded[charmDesc] = false;
                }
            }
        }
    }

    /// <summary>
    /// A negative offset on an unknown description is ignored rather than creating a negative
    /// entry.
    /// </summary>
    void ModifyUsageCounter(CharmDescription charmDesc, int offset)
    {
        if (charmDesc == null)
        {
            return;
        }

        if (!charmDataUsageCounters.ContainsKey(charmDesc))
        {
            if (offset > 0)
            {
                charmDataUsageCounters.Add(charmDesc, offset);
            }
        }
        else
        {
            charmDataUsageCounters[charmDesc] += offset;
        }
    }

    int GetCharmUsageCounter(CharmDescription charmDesc)
    {
        if (charmDesc == null)
        {
            return 0;
        }
        return charmDataUsageCounters.ContainsKey(charmDesc) ? charmDataUsageCounters[charmDesc] : 0;
    }

    bool GetSoundBanksLoaded(CharmDescription charmDesc)
    {
        if (charmDesc == null)
        {
            return false;
        }
        return soundBanksLoaded.ContainsKey(charmDesc) ? soundBanksLoaded[charmDesc] : false;
    }

    // SCALING
    void UpdateScale()
    {
        if (charmObject == null)
        {
            return;
        }

        // Stretches the charm separately on each axis to match this widget's rect; e.g. a 100x50
        // widget and a 200x200 prefab give scale (0.5, 0.25, 1).
        RectTransform placeholderRect = this.GetComponent<RectTransform>();
        RectTransform charmRect = charmObject.GetComponent<RectTransform>();

        // Temporarily set scale to 1 to get the real prefab dimensions
        charmRect.localScale = new Vector3(1, 1, 1);

        float placeHolderWidth = placeholderRect.rect.width;
        float charmWidth = charmRect.rect.width;
        float widthScale = placeHolderWidth / charmWidth;

        float placeholderHeight = placeholderRect.rect.height;
        float charmHeight = charmRect.rect.height;
        float heightScale = placeholderHeight / charmHeight;

        charmRect.localScale = new Vector3(widthScale, heightScale, 1);
    }

    // INPUT
    public void OnClick()
    {
        // An empty widget sends nothing.
        if (CharmDesc != null)
        {
            CharmClicked e = new CharmClicked();
            e.description = CharmDesc;
            App.Instance.EventManager.SendEvent(e);
        }
    }

    /// <summary>
    /// Unity calls this when the rect changes size, so the charm is rescaled to the new layout.
    /// </summary>
    public void OnRectTransformDimensionsChange()
    {
        UpdateScale();
    }

    public void ShowAsLocked(bool locked)
    {
        showAsLocked = locked;
        UpdateLockedVisuals();
    }

    void UpdateLockedVisuals()
    {
        if (charmObject != null)
        {
            Image image = charmObject.GetComponent<Image>();
            if (image != null)
            {
                // White leaves the image's own colors untinted.
                image.color = showAsLocked ? lockedColor : Color.white;
            }
        }
    }

    /* STATIC */

    public static CharmWidget CreateCharmWidget(GameObject charmPrefab, CharmDescription charm, Transform parent)
    {
        // The widget starts its load at once and is returned before the asset arrives.
        GameObject widgetObj = Instantiate(charmPrefab);
        widgetObj.transform.SetParent(parent, false);

        CharmWidget widget = widgetObj.GetComponent<CharmWidget>();
        widget.SetCharm(charm);
        return widget;
    }

    /* AUDIO */
    public void PlaySoundEvent(string eventName)
    {
        if (CharmDesc == null)
        {
            return;
        }

        // Until the charm object exists, events are queued and replayed by OnCharmAssetLoaded.
        if (charmObject == null)
        {
            pendingSoundEvents.Add(eventName);
        }
        else
        {
            App.SoundManager.PlaySoundEvent(eventName, charmObject);
        }
    }

    public void SetAudioParameter(AudioRTPC rtpc, float val)
    {
        if (CharmDesc == null || charmObject == null)
        {
            return;
        }
        App.SoundManager.SetGameParameter(rtpc, val, charmObject);
    }
    
    public void SetCharmAudioAux(uint aux)
    {
        audioAuxSend = aux;
    }

    public void SendCharmToAudioAux(bool isActive)
    {
        if (CharmDesc == null || charmObject == null || audioAuxSend == 0)
        {
            return;
        }
        App.SoundManager.SendCharmToAux(audioAuxSend, isActive, charmObject);
    }

    // Download all charms

    public static void DownloadAllCharms()
    {
        // Resets the run state; charmsAssetRequestsFailed is not reset here.
        charmAssetRequestSuccess = 0;
        currentProgress = 0f;
        charmsDownloadFailure = false;
        allCharmProgress.Clear();
        charmsDownloadHappened = true;

        AssetBundleManager assetLoading = AssetBundleManager.Instance;
        CharmList charmList = CharmList.instance;

        foreach (var item in charmList.ItemsByName.Values)
        {
            var conceptId = item.largeConceptID;

            // Packaged bundles count as loaded at once: both callbacks run directly, and the
            // manager is passed as a non-null resource so it lands in the success branch.
            if (assetLoading.IsBundlePackaged(conceptId))
            {
                // If bundles are packaged don't bother trying to load and marking complete
                OnAllCharmLoadProgress(conceptId, 1f);
                OnAllCharmLoadResponse(conceptId, assetLoading);
            }
            else
            {
                assetLoading.LoadAsset<UnityEngine.Object>(conceptId, OnAllCharmLoadResponse, OnAllCharmLoadProgress);
            }
        }
    }

    public static void SkipDownloadingCharms()
    {
        // Clears the failure flag and reports completion without downloading, which also lets
        // SetCharm load again.
        charmsDownloadFailure = false;
        if (OnAllCharmsDownloadComplete != null)
        {
            OnAllCharmsDownloadComplete();
        }
    }

    static void OnAllCharmLoadResponse(string conceptID, UnityEngine.Object charmResource)
    {
        // After the first failure, every later response is ignored.
        if (charmsDownloadFailure)
        {
            return;
        }

        // Fail-fast
        if (charmResource == null)
        {
            charmsDownloadFailure = true;

            if (OnAllCharmsDownloadFailure != null)
            {
                OnAllCharmsDownloadFailure();
            }

            // Unregister all charm requests
            CharmList charmList = CharmList.instance;
            foreach (var item in charmList.ItemsByName.Values)
            {
                // Unregisters every charm's callbacks so the outstanding requests no longer report
                // into this run.
                AssetBundleManager.Instance.UnregisterRequest(item.largeConceptID, OnAllCharmLoadResponse, OnAllCharmLoadProgress);
            }
        }
        else
        {
            charmAssetRequestSuccess++;
            // Completion needs one success per CharmList item, e.g. 40 items need 40 successes,
            // counting packaged and downloaded bundles alike.
            if (charmAssetRequestSuccess == CharmList.instance.ItemsByName.Count)
            {
                if (OnAllCharmsDownloadComplete != null)
                {
                    OnAllCharmsDownloadComplete();
                }
            }
        }
    }

    private static void OnAllCharmLoadProgress(string conceptId, float progress)
    {
        //only allow progress updates to move us forward.
        float currentConceptIdProgress;
        if (allCharmProgress.TryGetValue(conceptId, out currentConceptIdProgress))
        {
            allCharmProgress[conceptId] = Mathf.Max(progress, allCharmProgress[conceptId]);
        }
        else
        {
            allCharmProgress[conceptId] = progress;
        }
        
        // The average covers only concepts that have reported so far, e.g. 1.0 and 0.5 give 0.75
        // while others are pending; the Max below keeps the value from dropping when a new concept
        // reports 0.
        var count = allCharmProgress.Count;
        float pctSum = 0f;
        foreach (KeyValuePair<string, float> pair in allCharmProgress)
        {
            pctSum += pair.Value;
        }
        
        // Only allow progress updates to move us forwards.
        currentProgress = Mathf.Max(currentProgress, (pctSum / count));   
    }

    public static float GetCurrentAllCharmsDownloadProgress()
    {
        return currentProgress;
    }

    // Check for page load errors
    public static bool GetAllCharmsDownloadFailure()
    {
        return charmsDownloadFailure;
    }

}
