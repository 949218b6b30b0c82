/*
 * Closes PersistableDictionary over string values as a serializable, non-generic type.
 */
using System;

namespace Bejeweled.Persistence
{
    [Serializable]
    public class PersistableStringDictionary : PersistableDictionary<string>
    {
    }
}
