using System.Collections.Generic;
using Bejeweled.Content;

namespace Lanronix.Facebook
{
    /// <summary>
    /// The saved social state: pending requests and gifts, and the sending limits per gift key.
    /// </summary>
    public class RequestTrackedData : Endure.Persistable<RequestTrackedData>
    {
        public override bool SupportsUnityJson() { return false; }

        public string FacebookId { get; set; }

        public List<RequestObject> PendingRequests { get; set; } = new List<RequestObject>();

        /// <summary>Received gifts by gift key.</summary>
        public Dictionary<string, List<GiftObject>> PendingGifts { get; set; } = new Dictionary<string, List<GiftObject>>();

        public Dictionary<string, GiftRestrictions> GiftRestrictions = new Dictionary<string, GiftRestrictions>();

        public void SetRestrictionData(GiftDescription gd, GiftRestrictions restrictions)
        {
            GiftRestrictions[gd.Key()] = restrictions;
        }
    }
}
