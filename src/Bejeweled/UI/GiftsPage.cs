using System;
using Bejeweled.Events;
using Lanronix.Facebook;
using UnityEngine;

namespace Bejeweled.UI
{
    /// <summary>
    /// The live hub page of received gifts; it tells when the pending gifts have changed.
    /// </summary>
    public class GiftsPage : MonoBehaviour
    {
        /// <summary>The root of the page's visuals.</summary>
        public GameObject visualGameObject;

        public event Action hasGiftsChanged;

        private FacebookRequestManager requests;
        private EventManager events;

        private void Awake()
        {
            requests = FacebookRequestManager.instance;
            requests.OnDataLoaded += RaiseGiftsChanged;
            events = App.Instance.EventManager;
            events.RegisterListenerForEvent<SocialGiftsAccepted>(OnGiftsAccepted);
        }

        private void OnDestroy()
        {
            if (requests != null)
            {
                requests.OnDataLoaded -= RaiseGiftsChanged;
            }
            events.UnregisterListenerForEvent<SocialGiftsAccepted>(OnGiftsAccepted);
        }

        private void OnGiftsAccepted(SocialGiftsAccepted e)
        {
            RaiseGiftsChanged();
        }

        private void RaiseGiftsChanged()
        {
            if (hasGiftsChanged != null)
            {
                hasGiftsChanged();
            }
        }
    }
}
