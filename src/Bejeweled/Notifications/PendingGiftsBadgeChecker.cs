/*
 * Rechecks the gifts badge when the request manager loads data or a SocialGiftsAccepted event
 * arrives, and shows the badge while any pending gift remains. The subscriptions made in Awake are
 * removed in OnDestroy.
 */
using Bejeweled.Events;
using Lanronix.Facebook;

namespace Bejeweled.Notifications
{
    /// <summary>
    /// Badge of the gifts page: received gifts are waiting.
    /// </summary>
    public class PendingGiftsBadgeChecker : LiveHubBadgeChecker
    {
        private FacebookRequestManager requests;
        private EventManager events;

        private void Awake()
        {
            requests = FacebookRequestManager.instance;
            requests.OnDataLoaded += RaiseBadgeUpdate;
            events = App.Instance.EventManager;
            events.RegisterListenerForEvent<SocialGiftsAccepted>(OnGiftsAccepted);
        }

        private void OnDestroy()
        {
            // requests is null only if Awake never ran, and then there is nothing to unsubscribe
            // from.
            if (requests != null)
            {
                requests.OnDataLoaded -= RaiseBadgeUpdate;
            }
            events.UnregisterListenerForEvent<SocialGiftsAccepted>(OnGiftsAccepted);
        }

        public override bool CheckBadge()
        {
            return FacebookRequestManager.instance.GetAllPendingGifts().Count > 0;
        }

        private void OnGiftsAccepted(SocialGiftsAccepted e)
        {
            RaiseBadgeUpdate();
        }
    }
}
