/// <summary>
/// A provider of server-side tunables that are loaded in the background.
/// </summary>
public interface ISSTProvider : IValueProvider
{
    bool HasOnlineData();

    bool HasKey(string key);

    void OnDestroy();
}
