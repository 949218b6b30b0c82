using UnityEngine;

namespace Bejeweled.Content
{
    /// <summary>
    /// A way to lose a level, with the two offers of moves the point-of-loss dialog makes (named
    /// by their offer keys).
    /// </summary>
    public class LossDescription : ScriptableObject, IContentItem
    {
        public string _Key;
        public string FriendlyName;
        public string _FiveMovesOffer;
        public string _TenMovesOffer;

        public OfferDescription PointOfLossFiveMovesOffer
        {
            get { return Offers.FromKey(_FiveMovesOffer); }
        }

        public OfferDescription PointOfLossTenMovesOffer
        {
            get { return Offers.FromKey(_TenMovesOffer); }
        }

        public string Key()
        {
            return _Key;
        }

        public string GetUserFacingLossStringID()
        {
            return name + "_LossReason";
        }
    }
}
