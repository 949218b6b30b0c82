/*
 * A counter asset whose Key() returns the serialized _Key string.
 */
using UnityEngine;

namespace Bejeweled.Content
{
    public class CounterDescription : ScriptableObject, IContentItem
    {
        public string _Key;

        public string Key()
        {
            return _Key;
        }
    }
}
