using UnityEngine;

/// <summary>
/// The live hub page of friends' requests and of suggested gifts.
/// </summary>
public class RequestsPage : MonoBehaviour
{
    /// <summary>A suggestion to send a gift to a friend who has not asked.</summary>
    public class SuggestionObject
    {
        public string Uid;
        public string GiftKey;
    }
}
