using System.Collections.Generic;
using Bejeweled.Content;
using Bejeweled.MTX;

namespace Bejeweled
{
    public interface IOffer
    {
        string Name();
        string CostString();
        Currencies Currency();
        string Key();
        /// <summary>
        /// The content the offer grants and the count of each.
        /// </summary>
        Dictionary<IContentItem, int> Items();
    }

    public delegate void OnOfferDelegate(IOffer offer);

    public delegate void OnMTXErrorDelegate(IOffer offer, int errorCode);
}
