using System;

namespace Bejeweled
{
    /// <summary>
    /// One incoming app request: its id, the sender's uid, when it was sent, its open-graph object
    /// and the JSON payload the sender attached.
    /// </summary>
    public class AppRequestData
    {
        public string requestId;
        public string networkId;
        public DateTime sentTime;
        public string objectID;
        public string data;
    }
}
