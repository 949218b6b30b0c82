using System.Collections.Generic;
using Bejeweled.Persistence;

namespace Bejeweled
{
    public static class BejUtil
    {
        /// <summary>
        /// A shallow copy; empty for null.
        /// </summary>
        public static List<T> CloneList<T>(List<T> src)
        {
            return src == null ? new List<T>() : new List<T>(src);
        }

        /// <summary>
        /// A new dictionary with the same entries and lists.
        /// </summary>
        public static TDict ClonePersistableDictionary<TDict, TValue>(TDict src) where TDict : PersistableDictionary<TValue>, new()
        {
            TDict result = new TDict();
            foreach (KeyValuePair<string, TValue> entry in src.Dictionary)
            {
                result.Dictionary[entry.Key] = entry.Value;
            }
            result.keys = new List<string>(src.keys);
            result.values = new List<TValue>(src.values);
            return result;
        }
    }
}
