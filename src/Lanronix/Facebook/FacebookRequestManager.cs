/*
 * Tracks Facebook app requests for a single persistent manager object: incoming requests are
 * deleted from the network, parsed, and stored as pending requests or pending gifts, then pruned
 * by each gift's expiration. Outgoing gift and ask requests go one at a time through a dialog.
 * Parameters of the send in flight are cached so the dialog callback can record the result. Sends
 * that arrive while a dialog is open are queued and resumed after each result. Per-gift limits are
 * recorded before the dialog opens and taken back on failure. CheckRestrictions lets callers test
 * limits in advance.
 */
using Bejeweled;
using static Bejeweled.App;
using Bejeweled.Platform;
using Bejeweled.Content;
using Bejeweled.Persistence;
using Endure;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

namespace Lanronix.Facebook
{
    public class FacebookRequestManager : MonoBehaviour, IPersistableConsumer
    {
        public delegate void RequestSentCallback(bool success, RequestErrorType errorType,ErrorDescription description);
        public event RequestSentCallback OnRequestSent;
        public event Action<RequestType, List<string>> OnRequestCompleted;
 

        #region Singleton

        /// <summary>
        /// Created on demand by the instance property below.
        /// </summary>
        private static FacebookRequestManager _instance = null;

        public event Action OnDataLoaded;

        /// <summary>
        /// Filled lazily by GetTrackedData and replaced whenever the persistence manager swaps the
        /// stored object.
        /// </summary>
        private RequestTrackedData data;

        public RequestTrackedData GetTrackedData()
        {
            if (data == null)
            {
                // Passing this registers the manager as a consumer, so later replacements arrive
                // through OnNetworkDataLoaded.
                data = GamePersistableManager.GetPersistable<RequestTrackedData>(this);
            }

            return data;
        }

        public void OnNetworkDataLoaded(Type type,IPersistable newData)
        {
            data = newData as RequestTrackedData;
            // Purging re-applies expirations to the newly loaded data and saves it.
            PurgeCache();
        }

        public static FacebookRequestManager instance
        {
            get
            {
                if (_instance == null)
                {
                    // The object is kept across scene loads, so one manager persists for the whole
                    // session.
                    GameObject managerObject = new GameObject("_FacebookRequestManager");
                    GameObject.DontDestroyOnLoad(managerObject);
                    _instance = managerObject.AddComponent<FacebookRequestManager>();
                }

                return _instance;
            }
        }

        #endregion

        private bool _isDataLoaded = false;

        public bool IsDataLoaded
        {
            get { return _isDataLoaded; }
        }

        void Start()
        {
            ISocial network = SocialFactory.GetSocialNetworkManager(SocialNetwork.Facebook);
            network.OnSocialNetworkAppRequestDataLoaded += OnSocialNetworkAppRequestDataLoaded;
            // Runs after subscribing to the request-data event so the handler is attached before
            // the data can arrive; it only fetches if the network already has its data loaded.
            GetRequestData();

            network.OnSocialNetworkDataLoaded += OnSocialNetworkDataLoaded;
            network.OnSocialNetworkLoginChanged += HandleOnSocialNetworkLoginChanged;
            network.OnSocialNetworkInitialized += HandleOnSocialNetworkInitialized;
            _giftInProgress = false;
        }

        void OnDestroy()
        {
            ISocial network = SocialFactory.GetSocialNetworkManager(SocialNetwork.Facebook);
            network.OnSocialNetworkAppRequestDataLoaded -= OnSocialNetworkAppRequestDataLoaded;
            network.OnSocialNetworkDataLoaded -= OnSocialNetworkDataLoaded;
            network.OnSocialNetworkLoginChanged -= HandleOnSocialNetworkLoginChanged;
            network.OnSocialNetworkInitialized -= HandleOnSocialNetworkInitialized;
        }

        void HandleOnSocialNetworkInitialized(SocialNetwork network)
        {
            if (network == SocialNetwork.Facebook)
            {
                RequestTrackedData persistData = GetTrackedData();
                // StringValue generates and stores a GUID if the ID is still empty, so this never
                // writes an empty ID.
                persistData.FacebookId = GamePersistableManager.PlayerID.StringValue;
                persistData.OnDataChanged();
            }
        }

        void HandleOnSocialNetworkLoginChanged(SocialNetwork network, SocialLoginType type)
        {
            if (network == SocialNetwork.Facebook)
            {
                RequestTrackedData persistData = GetTrackedData();
                persistData.FacebookId = GamePersistableManager.PlayerID.StringValue;
                persistData.OnDataChanged();
                if (type == SocialLoginType.LogOut)
                {
                    // Forces callers checking IsDataLoaded to wait for the next request load after
                    // a logout.
                    _isDataLoaded = false;
                }
            }
        }

        private object GetObjectFromDict(ref Dictionary<string, object> dict, string key)
        {
            // A missing dictionary or a missing key both give null.
            if (dict == null)
            {
                return null;
            }
            object value;
            dict.TryGetValue(key, out value);
            return value;
        }

        private string GetStringFromDict(ref Dictionary<string, object> dict, string key)
        {
            object stringObj = GetObjectFromDict(ref dict, key);
            return stringObj == null ? null : stringObj.ToString();
        }

        void OnSocialNetworkAppRequestDataLoaded(SocialNetwork network, AppRequestData[] requests)
        {
            if (network == SocialNetwork.Facebook)
            {
                if (requests != null)
                {
                    RequestTrackedData persistData = GetTrackedData();
                    Bejeweled.ISocial fbApi = Bejeweled.SocialFactory.GetSocialNetworkManager(Bejeweled.SocialNetwork.Facebook);
                    int len = requests.Length;
                    for (int i = 0; i < len; i++)
                    {
                        AppRequestData request = requests[i];
                        // Deleted before any parsing, so entries with missing or malformed data
                        // are removed from the network as well and are simply skipped.
                        fbApi.DeleteRequest(request);

                        if (string.IsNullOrEmpty(request.data)) continue;

                        Dictionary<string, object> dataDict = Json.Deserialize(request.data) as Dictionary<string, object>;
                        if (dataDict == null) continue;

                        string requestType = GetStringFromDict(ref dataDict, "type");
                        string giftKey = GetStringFromDict(ref dataDict, "key");
                        string charmMessage = GetStringFromDict(ref dataDict, "charms");

                        // Both type and key are required; the charm message may be null.
                        if (requestType == null || giftKey == null) continue;
                        // The value "request" matches what SendGiftRequest writes for asks; any
                        // other type, such as "gift", is treated as a received gift.
                        if (requestType.CompareTo("request") == 0)
                        {
                            //Handle new item requests
                            RequestObject ro = new RequestObject();
                            ro.RequestId = request.requestId;
                            ro.Uid = request.networkId;
                            ro.GiftKey = giftKey;
                            ro.SentDate = TimeOfDayClock.ToUnixTime(request.sentTime);
                            ro.FaceBookObjectID =request.objectID;
                            ro.CharmMessage = charmMessage;
                            // Keeps at most one pending ask per sender and gift key: a newer ask
                            // from the same sender for the same key replaces the older one.
                            persistData.PendingRequests.RemoveAll((RequestObject oldRequest) => oldRequest.Uid == ro.Uid && oldRequest.GiftKey == ro.GiftKey);
                            persistData.PendingRequests.Add(ro);
                        }
                        else
                        {
                            //Handle received gift requests
                            GiftObject go = new GiftObject();
                            go.GiftKey = giftKey;
                            go.RequestId = request.requestId;
                            go.FacebookObjectID = request.objectID;
                            go.Uid = request.networkId;
                            go.SentDate = TimeOfDayClock.ToUnixTime(request.sentTime);
                            go.CharmMessage = charmMessage;
                            List<GiftObject> giftList;
                            // Gifts are grouped by key and appended, so several gifts of the same
                            // kind from one sender are all kept.
                            persistData.PendingGifts.TryGetValue(giftKey, out giftList);
                            if (giftList == null)
                            {
                                giftList = new List<GiftObject>();
                            }
                            giftList.Add(go);
                            persistData.PendingGifts[giftKey] = giftList;
                        }
                    }
                    // data holds the same object GetTrackedData returned above, so this saves the
                    // edits made in the loop.
                    data.OnDataChanged();
                }
                // The purge, the loaded flag and the event also run when requests is null, so
                // listeners are told loading finished even with nothing to add.
                PurgeCache();
                _isDataLoaded = true;
                if (OnDataLoaded != null)
                {
                    OnDataLoaded();
                }
            }
        }

        public void PurgeCache()
        {
            // We need to purge anything that has passed the expiration date. 
            DateTime currentTime = DateTime.UtcNow.ToLocalTime();

            RequestTrackedData persistData = GetTrackedData();

            // Purge the pending requests.
            List<RequestObject> cleanedRequests = new List<RequestObject>();
            for (int i = 0; i < persistData.PendingRequests.Count; i++)
            {
                // Check to make sure we didn't already add in this case. 
                if (cleanedRequests.Contains(persistData.PendingRequests[i])) continue;
                
                // Get the gift description. 
                GiftDescription desc = null;
                desc = GiftItems.FromKey(persistData.PendingRequests[i].GiftKey);
                
                // Check for a null description. If we don't have one, just ignore it. 
                if (desc == null) continue;
                
                // Check to see if there is an expiration date.
                if (desc.ExpirationInDays > 0)
                {
                    // We have an expiration date, so check to see if we are under the expiration date. 
                    // Date when sent, plus expiration time. 
                    DateTime requestExpiration = TimeOfDayClock.FromUnixTime(persistData.PendingRequests[i].SentDate).AddDays(desc.ExpirationInDays);
                    if (DateTime.Compare(requestExpiration, currentTime) > 0)
                    {
                        cleanedRequests.Add(persistData.PendingRequests[i]);
                    }
                }
                else
                {
                    // If we are here, then there is no expiration, so we add the request as if there
                    // were no expration. 
                    cleanedRequests.Add(persistData.PendingRequests[i]);
                }
            }
            // The stored list is replaced, so references taken earlier from GetAllPendingRequests
            // are no longer the stored list.
            persistData.PendingRequests = cleanedRequests;

            // Purge the pending gifts. 
            Dictionary<string, List<GiftObject>> cleanedGiftList = new Dictionary<string, List<GiftObject>>();
            foreach (KeyValuePair<string, List<GiftObject>> items in persistData.PendingGifts)
            {
                // Setup some temp variables. 
                string key = items.Key;
                List<GiftObject> objects = items.Value;

                // We need to filter out specific requests, so we have to make a clean list. 
                List<GiftObject> cleanedObjects = new List<GiftObject>();

                // Iterate over each item in the list, cleaning up the list as well
                for (int i = 0; i < objects.Count; i++)
                {
                    // If we already have this object, then we can remove it. 
                    if (cleanedObjects.Contains(objects[i])) continue;

                    // Get the gift description for this item. 
                    GiftDescription desc = null;
                    desc = GiftItems.FromKey(objects[i].GiftKey);

                    // Check for null description. If we don't have one, just ignore it. 
                    if (desc == null) continue;

                    // Check to see if there is an expiration date. 
                    if (desc.ExpirationInDays > 0)
                    {
                        // We have an expiration date, so we need to check to see if we are past the 
                        // expiration date. 
                        // The date when sent, plus expiration time.
                        DateTime requestExpiration = TimeOfDayClock.FromUnixTime(objects[i].SentDate).AddDays(desc.ExpirationInDays);
                        if (DateTime.Compare(requestExpiration, currentTime) > 0)
                        {
                            cleanedObjects.Add(objects[i]);
                        }
                    }
                    else
                    {
                        // If we are here, then there is no expiration, so we add the request as if there
                        // were no expration. 
                        cleanedObjects.Add(objects[i]);
                    }
                }

                // Replace the objects for this item only if we have some that made it through the purge. 
                if (cleanedObjects.Count > 0)
                {
                    cleanedGiftList[key] = cleanedObjects;
                }
            }
            persistData.PendingGifts = cleanedGiftList;

            persistData.OnDataChanged();
        }

        void OnSocialNetworkDataLoaded(SocialNetwork network)
        {
            if (network == SocialNetwork.Facebook)
            {
                GetRequestData();
            }
        }

        void GetRequestData()
        {
            ISocial network = SocialFactory.GetSocialNetworkManager(SocialNetwork.Facebook);
            if (network != null && network.IsDataLoaded())
            {
                network.GetRequestData();
            }
        }

        public List<RequestObject> GetAllPendingRequests()
        {
            // Purges first, then returns the stored list itself, so changes to it change the
            // tracked data.
            PurgeCache();
            return GetTrackedData().PendingRequests;
        }

        public List<GiftObject> GetAllPendingGifts()
        {
            PurgeCache();
            // Flattens all keyed gift lists into one new list; only the list is new, and the gift
            // objects are the stored ones.
            List<GiftObject> returnList = new List<GiftObject>();
            foreach (KeyValuePair<string, List<GiftObject>> items in GetTrackedData().PendingGifts)
            {
                returnList.AddRange(items.Value);
            }
            return returnList;
        }

        private void OnApplicationPause(bool paused)
        {
            // Clears the flag on both pause and resume, so the next send is not queued behind a
            // dialog whose result never arrived.
            _giftInProgress = false;
        }
        
        private void AddAppRequestToQueue(string title, string message, GiftDescription giftDescription, string[] fbids, RequestType requestType, string charmMessage, bool applyRestrictions = true)
        {
            RequestQueueObject requestEntry = new RequestQueueObject(title, message, giftDescription,
                                                              fbids, requestType, charmMessage, applyRestrictions);
            _requestQueue.Add(requestEntry);
        }

        /// <summary>
        /// First-in, first-out queue of sends that arrived while a dialog was open;
        /// ProcessGiftQueue removes one entry at a time.
        /// </summary>
        private List<RequestQueueObject> _requestQueue = new List<RequestQueueObject>();
        public void SendGiftRequest(RequestQueueObject requestObj)
        {
            // Uses the default queueRequest of true, so a queued entry that meets another open
            // dialog is queued again.
            SendGiftRequest(requestObj.title, requestObj.message, requestObj.giftDescription,
                            requestObj.fbIds, requestObj.requestType, requestObj.charmMessage,requestObj.applyRestrictions);
        }

        public void SendGiftRequest(string title, string message, GiftDescription giftDescription, string[] fbids, RequestType requestType, string charmMessage, bool applyRestrictions = true, bool queueRequest = true)
        {
            // Returns here when a dialog is already open: the send was queued or reported as
            // GiftingInProgress.
            if (HandleGiftInProgress(title, message, giftDescription, fbids, requestType, charmMessage, applyRestrictions, queueRequest)) return;

            // If we have null gift description, or fbids, just exit, and go on with the queue.
            if (giftDescription == null || fbids == null || fbids.Length == 0)
            {
                // An invalid send still advances the queue, so one bad entry does not stall the
                // ones after it.
                ProcessGiftQueue();
                return;
            }

            bool isAsk = (requestType == RequestType.Ask);

            ISocial network = SocialFactory.GetSocialNetworkManager(SocialNetwork.Facebook);

            // Cached for OnFacebookAppRequestDialogResult, which gets only a success flag and text
            // from the dialog.
            _cachedGiftDescription = giftDescription;
            _cachedFbids = fbids;
            _cachedRequestType = requestType;
		    _cachedCharmMessage = charmMessage;
            _cachedApplyRestrictions = applyRestrictions;

            if (applyRestrictions)
            {
                switch (giftDescription.Restriction)
                {
                    case GiftDescription.GiftRestrictionType.TimeSpan:
                    case GiftDescription.GiftRestrictionType.LifeTime:
                        {
                            // Limits are recorded before the dialog opens. A failed or canceled
                            // dialog takes them all back, and a partial success takes back only
                            // the non-recipients.
                            AddGiftRequests(giftDescription, fbids, requestType);
                            break;
                        }
                    case GiftDescription.GiftRestrictionType.Custom:
                        {
                            // Custom gifts decide for themselves. A false result stops the send
                            // and reports Restricted, with nothing recorded; the queue goes on.
                            giftDescription.Execute();
                            if (!giftDescription.MethodResult)
                            {
                                if (OnRequestSent != null) OnRequestSent(false, RequestErrorType.Restricted, null);
                                ProcessGiftQueue();
                                return;
                            }
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }

            Dictionary<string, string> dic = new Dictionary<string, string>();


            // This payload is what OnSocialNetworkAppRequestDataLoaded parses on the receiving
            // side.
            dic[ "type" ] = isAsk ? "request" : "gift";
            dic[ "key" ] = giftDescription.Key();
            if (charmMessage != null)
            {
                dic.Add("charms", charmMessage);
            }

            string requestData = Json.Serialize(dic);
            Bejeweled.SocialDialogBuilder.Builder builder = new Bejeweled.SocialDialogBuilder.Builder()
                .AddNetwork(Bejeweled.SocialNetwork.Facebook)
                .ConfigMessage(title, message, giftDescription.GetOpenGraphObjectId(), isAsk)
                .AttachData(requestData)
                .WithHandler(OnFacebookAppRequestDialogResult);

            Bejeweled.SocialDialogBuilder.Configurations configuration = new Bejeweled.SocialDialogBuilder.Configurations();
            configuration.DialogType = Bejeweled.SocialDialogType.AppRequest;

            builder.ConfigRecipients(new List<string>(fbids));
            builder.SetConfig(configuration);

            // Set just before the dialog opens; cleared by the dialog result or by
            // OnApplicationPause.
            _giftInProgress = true;

            //Fire off the request
            network.ShowUI(builder.Build());
        }

        void OnFacebookAppRequestDialogResult(bool success, string text)
        {
            var result = new FacebookRequestResult(success, text);

            if ( result.recipients != null && result.IsSuccess() )
            {
                // Some recipients may have not received the gift request. Filter these out.
                var nonRecipients = FilterNonRecipientGiftRequests(result.recipients);
                // Friends the dialog did not reach have their recorded limit entries taken back,
                // but only if restrictions were recorded for this send.
                if (nonRecipients.Length != 0 && _cachedApplyRestrictions)
                {
                    RemoveGiftRequests(_cachedGiftDescription, nonRecipients, _cachedRequestType);
                }

                if (!string.IsNullOrEmpty(_cachedCharmMessage))
                {
                    LocalPlayer.Profile.GetCounters().Increment(Bejeweled.Counters.MessagesSent);
                }

                // The recorded amount counts actual recipients, while the metric below counts
                // every targeted ID.
                RecordGiftSent(result.recipients, _cachedGiftDescription.Key(), result.recipients.Count, _cachedRequestType);
                NimbleMetrics.Instance.LogSocialRequest(_cachedGiftDescription.Key(), _cachedFbids.Length);
            }
            else
            {
                // On failure or cancel, every limit entry recorded for this send is taken back; a
                // send without restrictions recorded none.
                if (_cachedApplyRestrictions)
                {
                    RemoveGiftRequests(_cachedGiftDescription, _cachedFbids, _cachedRequestType);
                }
                // A failed or canceled ask for a life turns the social data's ask-for-lives
                // setting back on.
                if (_cachedGiftDescription == GiftItems.Life && _cachedRequestType == RequestType.Ask)
                {
                    SocialTrackedData.instance.SetAskForLives(true);	
                }
            }

            if (OnRequestSent != null) OnRequestSent(result.IsSuccess(), result.errorType, null);

            if (OnRequestCompleted != null)
                OnRequestCompleted(_cachedRequestType, result.errorType == RequestErrorType.UserCanceled ? new List<string>(_cachedFbids) : result.recipients);

            _giftInProgress = false;
            // Cleared before processing the queue so the next queued send is not queued again.
            ProcessGiftQueue();
        }

        bool HandleGiftInProgress(string title, string message, GiftDescription giftDescription, string[] fbids, RequestType requestType, string charmMessage, bool applyRestrictions = true, bool queueRequest = true)
        {
            if (_giftInProgress)
            {
                // With queueRequest false and no subscribers, the send is dropped without notice.
                if (queueRequest)
                {
                    AddAppRequestToQueue(title,message,giftDescription,fbids,requestType,charmMessage, applyRestrictions);
                }
                else if (OnRequestSent != null)
                {
                    OnRequestSent(false, RequestErrorType.GiftingInProgress, null);
                }
                // True in both cases, telling the caller to stop.
                return true;
            }

            return false;
        }

        void ProcessGiftQueue()
        {
            if (_requestQueue.Count > 0)
            {
                RequestQueueObject requestObj = _requestQueue[0];
                // The entry is taken off before sending. If it is invalid, SendGiftRequest calls
                // back here, so invalid entries are skipped in a chain until one opens a dialog or
                // the queue is empty.
                _requestQueue.Remove(requestObj);
                SendGiftRequest(requestObj);
            }
        }

        void RemoveGiftRequests(GiftDescription giftDescription, string[] fbids, RequestType requestType)
        {
            GiftRestrictions restrictions = null;
            GetTrackedData().GiftRestrictions.TryGetValue(giftDescription.Key(), out restrictions);
            if (restrictions == null)
            {
                // Nothing was recorded for this gift, so there is nothing to take back.
                return;
            }
            restrictions.RemoveGiftRequests(requestType, fbids);
            GetTrackedData().OnDataChanged();
        }

        void AddGiftRequests(GiftDescription giftDescription, string[] fbids, RequestType requestType)
        {
            GiftRestrictions restrictions = null;
            GetTrackedData().GiftRestrictions.TryGetValue(giftDescription.Key(), out restrictions);
            if (restrictions == null)
            {
                restrictions = new GiftRestrictions();
            }
            // Initialize runs on every call, even for an existing entry, before the entry is
            // stored and the new IDs are added.
            restrictions.Initialize(giftDescription);
            GetTrackedData().SetRestrictionData(giftDescription, restrictions);
            restrictions.AddGiftRequests(requestType, fbids);
            GetTrackedData().OnDataChanged();
        }

        /// <summary>
        /// Returns null when the send is allowed or not limited. Otherwise it returns the number
        /// over the period limit, the friends already at their per-friend limit and, for time-span
        /// gifts, the seconds until reset.
        /// </summary>
        public ErrorDescription CheckRestrictions(GiftDescription giftDescription, string[] fbids, RequestType requestType)
        {
            // If we have null gift description, or fbids, just exit.
            if (giftDescription == null || fbids == null || fbids.Length == 0)
            {
                return null;
            }

            //Only do stuff for lifetime or timespan
            if (giftDescription.Restriction != GiftDescription.GiftRestrictionType.LifeTime && giftDescription.Restriction != GiftDescription.GiftRestrictionType.TimeSpan)
            {
                return null;
            }

            GiftRestrictions restriction = GetGiftRestrictions(giftDescription.Key());

            if (giftDescription.Restriction == GiftDescription.GiftRestrictionType.TimeSpan && restriction != null)
            {
                long resetTimeCompare = TimeOfDayClock.ToUnixTime(Bejeweled.App.Platform.TimeOfDayClock.CurrentTime.ToLocalTime()); ;
                // A time-span entry whose reset time has passed counts as no restriction, so the
                // send is allowed.
                if (restriction.resetTime < resetTimeCompare)
                {
                    restriction = null;
                }
            }

            if (restriction == null)
            {
                return null;
            }
            
            ErrorDescription error = null;
            int limitPerPeriod = giftDescription.GetLimitPerPeriod(requestType);

            if (limitPerPeriod > 0)
            {
                // A positive result is how many of the requested friends exceed the period limit,
                // reported as totalExceedAmount.
                int amountOver = restriction.AmountPastLimitPerPeriod(requestType, fbids.Length, limitPerPeriod);
                if (amountOver > 0)
                {
                    error = new ErrorDescription();
                    error.FbIdsWithErrors = null;
                    error.waitInSeconds = 0;
                    error.totalExceedAmount = amountOver;
                }
            }

            //Check per login
            List<string> overLimitIds = restriction.GetIdsAtLimit(requestType, fbids, giftDescription.GetLimitPerFriend(requestType));
            if (overLimitIds != null)
            {
               if (error == null)
                   {
                       error = new ErrorDescription();
                   }
               error.AddIdsWithErrors(overLimitIds);
           	}

            if (error != null && giftDescription.Restriction == GiftDescription.GiftRestrictionType.TimeSpan)
            {
                // Rounded up, so 90.2 seconds until reset reports 91.
                error.waitInSeconds = (long)Math.Ceiling((TimeOfDayClock.FromUnixTime(restriction.resetTime) - Bejeweled.App.Platform.TimeOfDayClock.CurrentTime.ToLocalTime()).TotalSeconds);
            }
            // Reached only when a restriction exists; the entry is written back and saved.
            GetTrackedData().GiftRestrictions[giftDescription.Key()] = restriction;
            GetTrackedData().OnDataChanged();
            return error;
        }

        GiftRestrictions GetGiftRestrictions(string giftKey)
        {
            GiftRestrictions restriction = null;
            GetTrackedData().GiftRestrictions.TryGetValue(giftKey, out restriction);
            return restriction;
        }

        void RecordGiftSent(List<string> userIds, string giftKey, int amount, RequestType requestType)
        {
            SocialTrackedData.instance.RecordRequestSent(giftKey, amount, requestType);

            // Mark sent gifts as seen
            GiftGroupUtils.MarkRequestsByUsersAsRead(userIds, giftKey);
            // The gift is looked up again from its key for reporting.
            CopernicusObject.instance.ReportSendGift(GiftItems.FromKey(giftKey));
        }

        string[] FilterNonRecipientGiftRequests(List<string> receivedGiftRequests)
        {
            // Removes one matching ID per reported recipient from a copy of the targeted IDs.
            // Targets [a, b, c] with recipients [a, c] give [b].
            var tempFbIds = new List<string>(_cachedFbids);
            for (int i = 0; i < receivedGiftRequests.Count; i++ )
            {
                tempFbIds.Remove(receivedGiftRequests[i]);
            }

            return tempFbIds.ToArray();
        }

        /// <summary>
        /// These cached fields describe the single send whose dialog is open; a new send overwrites
        /// them only after the previous dialog finished or the flag was cleared.
        /// </summary>
        private GiftDescription _cachedGiftDescription = null;
        private string[] _cachedFbids = null;
        private string _cachedCharmMessage = null;
        private RequestType _cachedRequestType = RequestType.None;
        private bool _cachedApplyRestrictions = true;
        /// <summary>
        /// True while a request dialog is open; sends arriving then go through HandleGiftInProgress
        /// instead of opening a second dialog.
        /// </summary>
        private bool _giftInProgress = false;
    }
}
