using System.Collections.Generic;
using Lanronix.Facebook;
using UnityEngine;

/// <summary>
/// The live hub page of friends' requests and of suggested gifts: one row per pending request,
/// rebuilt whenever the pending requests change.
/// </summary>
public class RequestsPage : MonoBehaviour
{
    /// <summary>A suggestion to send a gift to a friend who has not asked.</summary>
    public class SuggestionObject
    {
        public string Uid;
        public string GiftKey;
    }

    /// <summary>The row prefab; it carries a MessageCell.</summary>
    [SerializeField]
    private GameObject messageCellPrefab;

    [SerializeField]
    private Transform rowsContainer;

    private FacebookRequestManager requests;
    private readonly List<GameObject> rows = new List<GameObject>();

    private void Start()
    {
        // Loaded data brings new requests; a gift sent back answers some of them.
        requests = FacebookRequestManager.instance;
        requests.OnDataLoaded += BuildRows;
        requests.OnRequestSent += OnRequestSent;
        BuildRows();
    }

    private void OnDestroy()
    {
        if (requests != null)
        {
            requests.OnDataLoaded -= BuildRows;
            requests.OnRequestSent -= OnRequestSent;
        }
    }

    private void OnRequestSent(bool success, RequestErrorType errorType, ErrorDescription description)
    {
        BuildRows();
    }

    private void BuildRows()
    {
        foreach (GameObject row in rows)
        {
            Destroy(row);
        }
        rows.Clear();

        foreach (RequestObject request in requests.GetAllPendingRequests())
        {
            GameObject row = Instantiate(messageCellPrefab);
            row.transform.SetParent(rowsContainer, false);
            rows.Add(row);
            row.GetComponent<MessageCell>().SetRequestObject(request);
        }
    }
}
