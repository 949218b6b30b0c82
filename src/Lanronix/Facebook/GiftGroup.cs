using System.Collections.Generic;

namespace Lanronix.Facebook
{
    /// <summary>
    /// Received gifts of one kind shown as one row: the first sender leads, Quantity counts the
    /// gifts and SizeOfGroup the senders (3 senders of 5 gifts: SizeOfGroup 3, Quantity 5).
    /// </summary>
    public class GiftGroup
    {
        public readonly List<GiftObject> Gifts;

        public GiftGroup(List<GiftObject> gifts)
        {
            Gifts = gifts;
        }

        public string GiftKey
        {
            get { return Gifts[0].GiftKey; }
        }

        public string LeadUid
        {
            get { return Gifts[0].Uid; }
        }

        public int Quantity
        {
            get { return Gifts.Count; }
        }

        public int SizeOfGroup
        {
            get
            {
                HashSet<string> senders = new HashSet<string>();
                foreach (GiftObject gift in Gifts)
                {
                    senders.Add(gift.Uid);
                }
                return senders.Count;
            }
        }
    }
}
