/*
 * Rechecks the requests badge whenever the request manager loads data or finishes sending a
 * request, and shows the badge while any pending request remains.
 */
using Lanronix.Facebook;

namespace Bejeweled.Notifications
{
    /// <summary>
    /// Badge of the requests page: friends' requests are waiting; sending a gift may answer them.
    /// </summary>
    public class PendingRequestsBadgeChecker : LiveHubBadgeChecker
    {
        private FacebookRequestManager requests;

        private void Awake()
        {
            requests = FacebookRequestManager.instance;
            requests.OnDataLoaded += RaiseBadgeUpdate;
            requests.OnRequestSent += OnRequestSent;
        }

        private void OnDestroy()
        {
            if (requests != null)
            {
                requests.OnDataLoaded -= RaiseBadgeUpdate;
                requests.OnRequestSent -= OnRequestSent;
            }
        }

        public override bool CheckBadge()
        {
            return FacebookRequestManager.instance.GetAllPendingRequests().Count > 0;
        }

        /// <summary>
        /// Success and error details are ignored: any send may change the pending requests, so the
        /// badge is always rechecked.
        /// </summary>
        private void OnRequestSent(bool success, RequestErrorType errorType, ErrorDescription description)
        {
            RaiseBadgeUpdate();
        }
    }
}
