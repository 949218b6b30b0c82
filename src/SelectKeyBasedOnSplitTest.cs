/// <summary>
/// Reads tunables from a base provider but substitutes a group-specific key when the player is in a
/// split test. For each lookup it reads the string at key plus ShouldUseSplitTestSuffix from the
/// base provider, and a missing or unparsable value counts as true. When that flag is true, it
/// tries each group assignment in order and uses the first suffixed key that the base provider
/// holds. For example, key "speed" with test "t" and group "b" looks for "speed@t@b" and falls back
/// to "speed". HasOnlineData needs both providers online, HasKey checks only the unsuffixed key,
/// and OnDestroy tears down both.
/// </summary>
public class SelectKeyBasedOnSplitTest : IValueProvider, ISSTProvider
{
    // Appended to all SST suffixes to indicate group-specific values if the group is the test group
    public const string SplitTestSeparator = "@";

    // Appended to all SST keys to check for a flag on whether to use the split test data structures or not.
    public const string ShouldUseSplitTestSuffix = "_useSwrve";

    // Value to use if shouldUseSplitTestSuffix is not defined in SST. Exposed variable for testing.
    public const bool ShouldUseSplitTestDefault = true;

    ISSTProvider _baseProvider;
    ABTestIterable _splitTestProvider;
    
    public SelectKeyBasedOnSplitTest(ISSTProvider baseProvider, ABTestIterable splitTestProvider)
    {
        _baseProvider = baseProvider;
        _splitTestProvider = splitTestProvider;
    }
    
    public bool HasOnlineData()
    {
        return _baseProvider.HasOnlineData() && _splitTestProvider.HasOnlineData();
    }

    public bool HasKey(string key)
    {
        return _baseProvider.HasKey(key);
    }

    public void OnDestroy()
    {
        _baseProvider.OnDestroy();
        _splitTestProvider.OnDestroy();
    }

    private bool ShouldUseSplitTest(string key)
    {
        bool shouldUseSplitTest = ShouldUseSplitTestDefault;
        if (!bool.TryParse(_baseProvider.GetStringProperty(key + ShouldUseSplitTestSuffix, ShouldUseSplitTestDefault.ToString()), out shouldUseSplitTest))
        {
            shouldUseSplitTest = ShouldUseSplitTestDefault;
        }

        return shouldUseSplitTest;
    }

    private string GetSplitTestKey(string key)
    {
        bool shouldUseSplitTest = ShouldUseSplitTest(key);

        string byGroupKey = key;

        // Write over the original requested key if a split test value applies.
        if (shouldUseSplitTest)
        {
            var assignments = _splitTestProvider.GetGroupAssignments();

            for (int i = 0, count = assignments.Count; i < count; ++i)
            {
                var assignment = assignments[i];
                string fullKey = assignment.GetFullKey(key);
                if (_baseProvider.HasKey(fullKey))
                {
                    byGroupKey = fullKey;
                    break;
                }
            }
        }

        return byGroupKey;
    }

    public string GetStringProperty(string key, string defaultValue)
    {
        return _baseProvider.GetStringProperty(GetSplitTestKey(key), defaultValue);
    }

    public int GetIntProperty(string key, int defaultValue)
    {
        return _baseProvider.GetIntProperty(GetSplitTestKey(key), defaultValue);
    }

    public bool GetBoolProperty(string key, bool defaultValue)
    {
        return _baseProvider.GetBoolProperty(GetSplitTestKey(key), defaultValue);
    }

    public float GetFloatProperty(string key, float defaultValue)
    {
        return _baseProvider.GetFloatProperty(GetSplitTestKey(key), defaultValue);
    }
}
