using System;
using System.Collections.Generic;

namespace Lanronix.Facebook
{
    /// <summary>
    /// A gift received from a friend, waiting to be accepted.
    /// </summary>
    [Serializable]
    public class GiftObject
    {
        public string GiftKey;
        public string RequestId;
        public string FacebookObjectID;
        public string Uid;
        public long SentDate;
        /// <summary>The charm names of the attached message, joined with commas.</summary>
        public string CharmMessage;

        /// <summary>
        /// The charm names of the message, or null when there is none.
        /// </summary>
        public List<string> GetCharmMessage()
        {
            return string.IsNullOrEmpty(CharmMessage) ? null : new List<string>(CharmMessage.Split(','));
        }
    }
}
