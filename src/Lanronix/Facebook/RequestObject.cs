using System;

namespace Lanronix.Facebook
{
    /// <summary>
    /// A friend's request for an item, waiting for the player to send it.
    /// </summary>
    [Serializable]
    public class RequestObject
    {
        public string RequestId;
        public string Uid;
        public string GiftKey;
        public long SentDate;
        public string FaceBookObjectID;
        public string CharmMessage;
    }
}
