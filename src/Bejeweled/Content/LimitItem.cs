/*
 * Wraps one Limit so that assets can list and serialize it.
 */
using System;

namespace Bejeweled.Content
{
    [Serializable]
    public class LimitItem
    {
        public Limit Limit;
    }
}
