/*
 * Holds a string-keyed dictionary beside two public lists, keys and values, that a serializer can
 * store. WriteToLists copies the dictionary out before saving, and ReadFromLists rebuilds it after
 * loading.
 */
using System;
using System.Collections.Generic;

namespace Bejeweled.Persistence
{
    /// <summary>
    /// A string-keyed dictionary that is saved as two parallel lists, keys and values.
    /// </summary>
    [Serializable]
    public class PersistableDictionary<TValue>
    {
        public List<string> keys = new List<string>();
        public List<TValue> values = new List<TValue>();

        private Dictionary<string, TValue> dictionary = new Dictionary<string, TValue>();

        public Dictionary<string, TValue> Dictionary
        {
            get { return dictionary; }
        }

        /// <summary>
        /// Entry i pairs keys[i] with values[i]. A duplicate key keeps its last value, and a values
        /// list shorter than keys throws.
        /// </summary>
        public void ReadFromLists()
        {
            dictionary = new Dictionary<string, TValue>();
            for (int i = 0; i < keys.Count; i++)
            {
                dictionary[keys[i]] = values[i];
            }
        }

        public void WriteToLists()
        {
            keys = new List<string>(dictionary.Keys);
            values = new List<TValue>(dictionary.Values);
        }
    }
}
