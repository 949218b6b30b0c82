using UnityEngine;

/// <summary>
/// Settings of this device's player, kept in PlayerPrefs.
/// </summary>
public static class LocalPlayerSettings
{
    private const string TestUserTagKey = "TestUserTag";

    /// <summary>
    /// The tag that points the tunables at a playtest node, or at a local document when it holds a path; "" when unset.
    /// </summary>
    public static string GetTestUserTag()
    {
        return PlayerPrefs.GetString(TestUserTagKey, string.Empty);
    }

    public static void SetTestUserTag(string tag)
    {
        PlayerPrefs.SetString(TestUserTagKey, tag);
        PlayerPrefs.Save();
    }
}
