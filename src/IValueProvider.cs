/// <summary>
/// A source of tunable values by key; each getter gives the default when the key is missing.
/// </summary>
public interface IValueProvider
{
    string GetStringProperty(string key, string defaultValue);

    int GetIntProperty(string key, int defaultValue);

    float GetFloatProperty(string key, float defaultValue);

    bool GetBoolProperty(string key, bool defaultValue);
}
