using Bejeweled.Content;

namespace Bejeweled
{
    /// <summary>
    /// Every offer the store and the game sell, found by key through OfferDescription.FromOfferKey.
    /// </summary>
    public sealed class Offers : GenericContentMap<Offers, OfferList, OfferDescription>
    {
        private static readonly string ResourceFile = "AllOffers_List";
    }
}
