/// <summary>
/// Pairs a test name with a group name and builds suffixed keys; for test "t1" and group "b",
/// GetFullKey("speed") returns "speed@t1@b".
/// </summary>
public class ABTestAssignment
{
    public const string Control = "control";

    public string TestName;
    public string GroupName;

    private const string KeySuffixFormat = "@{0}@{1}";
    private string _keySuffix;

    public ABTestAssignment(string testName, string groupName)
    {
        TestName = testName;
        GroupName = groupName;

        _keySuffix = string.Format(KeySuffixFormat, testName, groupName);
    }

    public string GetFullKey(string key)
    {
        return key + _keySuffix;
    }
}
