/*
 * Holds one request send: a title and message, a GiftDescription, the fbIds array, a RequestType,
 * a charm message and a restrictions flag, all public fields that the constructor copies from its
 * arguments in order without checking them.
 */
using Bejeweled.Content;

namespace Lanronix.Facebook
{
    /// <summary>
    /// A send waiting for the open request dialog to finish.
    /// </summary>
    public class RequestQueueObject
    {
        public string title;
        public string message;
        public GiftDescription giftDescription;
        /// <summary>
        /// Holds the caller's array by reference, not a copy, so the caller's later changes to its
        /// items show here.
        /// </summary>
        public string[] fbIds;
        public RequestType requestType;
        public string charmMessage;
        public bool applyRestrictions;

        public RequestQueueObject(string title, string message, GiftDescription giftDescription, string[] fbIds, RequestType requestType, string charmMessage, bool applyRestrictions)
        {
            this.title = title;
            this.message = message;
            this.giftDescription = giftDescription;
            this.fbIds = fbIds;
            this.requestType = requestType;
            this.charmMessage = charmMessage;
            this.applyRestrictions = applyRestrictions;
        }
    }
}
