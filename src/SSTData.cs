/*
 * Holds tunables in four serializable arrays of name/value units, one array per value type, and
 * answers lookups by linear search. GetKeys builds one list of names from all four arrays on its
 * first call and returns that same cached list afterwards, so arrays changed later are not
 * reflected in it. Each typed getter searches only its own array. It returns the caller's default
 * when that array is null or empty, or when it lacks the name.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SSTData
{
    public StringDataUnit[] StringProperties;
    public IntDataUnit[] IntProperties;
    public BoolDataUnit[] BoolProperties;
    public FloatDataUnit[] FloatProperties;

    /// <summary>
    /// Null until GetKeys first runs; names are kept in string, int, bool, float order, and
    /// duplicates are not removed.
    /// </summary>
    private List<string> keys;
    public List<string> GetKeys()
    {
        if (keys == null)
        {
            keys = new List<string>();
            AddKeys(StringProperties, keys);
            AddKeys(IntProperties, keys);
            AddKeys(BoolProperties, keys);
            AddKeys(FloatProperties, keys);
        }
        return keys;
    }

    private void AddKeys(SSTDataUnitBase[] input, List<string> output)
    {
        if (input != null && input.Length > 0)
        {
            for (int i = 0; i < input.Length; i++)
            {
                SSTDataUnitBase dataUnit = input[i];
                if (dataUnit != null)
                {
                    output.Add(dataUnit.name);
                }
            }
        }
    }

    #region Getters
    /// <summary>
    /// Returns the first unit whose name equals key, so with duplicate names the earlier entry
    /// wins; null entries and entries that are not SSTDataUnit&lt;T&gt; are skipped.
    /// </summary>
    public T GetValue<T>(object[] searchList, string key, T defaultValue)
    {
        if (searchList == null || searchList.Length == 0)
        {
            return defaultValue;
        }

        for (int i = 0; i < searchList.Length; i++)
        {
            SSTDataUnit<T> dataUnit = searchList[i] as SSTDataUnit<T>;
            if (dataUnit != null && dataUnit.name == key)
            {
                return dataUnit.value;
            }
        }

        // Not found
        return defaultValue;
    }

    public string GetStringValue(string key, string defaultValue)
    {
        return GetValue(StringProperties, key, defaultValue);
    }
    public int GetIntValue(string key, int defaultValue)
    {
        return GetValue(IntProperties, key, defaultValue);
    }
    public bool GetBoolValue(string key, bool defaultValue)
    {
        return GetValue(BoolProperties, key, defaultValue);
    }
    public float GetFloatValue(string key, float defaultValue)
    {
        return GetValue(FloatProperties, key, defaultValue);
    }
    #endregion

    #region Structs
    /// <summary>
    /// The shared name field lets AddKeys read names from all four typed arrays through one base
    /// type.
    /// </summary>
    [Serializable]
    public class SSTDataUnitBase
    {
        public string name;
    }

    [Serializable]
    public class SSTDataUnit<T> : SSTDataUnitBase
    {
        public T value;
    }

    [Serializable]
    public class StringDataUnit : SSTDataUnit<string> { }

    [Serializable]
    public class IntDataUnit : SSTDataUnit<int> { }

    [Serializable]
    public class BoolDataUnit : SSTDataUnit<bool> { }

    [Serializable]
    public class FloatDataUnit : SSTDataUnit<float> { }
    #endregion
}
