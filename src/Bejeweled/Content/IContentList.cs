/*
 * Exposes a content asset's items so maps can search them.
 */
using System.Collections.Generic;

namespace Bejeweled.Content
{
    public interface IContentList<T>
    {
        List<T> Items();
    }
}
