using System;
using System.Collections.Generic;
using System.Linq;
using Bejeweled.Events;
using Lanronix.Facebook;
using UnityEngine;

namespace Bejeweled.UI
{
    /// <summary>
    /// The live hub page of received gifts: one row per pending gift key, rebuilt whenever it tells
    /// that the pending gifts have changed.
    /// </summary>
    public class GiftsPage : MonoBehaviour
    {
        /// <summary>The root of the page's visuals.</summary>
        public GameObject visualGameObject;

        public event Action hasGiftsChanged;

        /// <summary>The row prefab; it carries a MessageCell.</summary>
        [SerializeField]
        private GameObject messageCellPrefab;

        [SerializeField]
        private Transform rowsContainer;

        private FacebookRequestManager requests;
        private EventManager events;
        private readonly List<GameObject> rows = new List<GameObject>();

        private void Awake()
        {
            requests = FacebookRequestManager.instance;
            requests.OnDataLoaded += RaiseGiftsChanged;
            events = App.Instance.EventManager;
            events.RegisterListenerForEvent<SocialGiftsAccepted>(OnGiftsAccepted);
        }

        private void Start()
        {
            hasGiftsChanged += BuildRows;
            BuildRows();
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

        /// <summary>
        /// Charm messages get a row each; the gifts of any other key share one row.
        /// </summary>
        private void BuildRows()
        {
            foreach (GameObject row in rows)
            {
                Destroy(row);
            }
            rows.Clear();

            foreach (IGrouping<string, GiftObject> gifts in requests.GetAllPendingGifts().GroupBy(gift => gift.GiftKey))
            {
                if (GiftItems.FromKey(gifts.Key) == GiftItems.CharmMessage || gifts.Count() == 1)
                {
                    foreach (GiftObject gift in gifts)
                    {
                        AddRow().SetGiftObject(gift);
                    }
                }
                else
                {
                    AddRow().SetGiftGroup(new GiftGroup(gifts.ToList()));
                }
            }
        }

        private MessageCell AddRow()
        {
            GameObject row = Instantiate(messageCellPrefab);
            row.transform.SetParent(rowsContainer, false);
            rows.Add(row);
            return row.GetComponent<MessageCell>();
        }
    }
}
