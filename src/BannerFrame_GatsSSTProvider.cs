/*
 * Adapts a CustomURLGatsClient to the value-provider interfaces. The constructor builds the client
 * with the given logger, or a silent one when none is passed, and relays the client's remote-load
 * event as OnGatsDataLoaded. Each getter passes the key and default straight to the client.
 * OnDestroy must be called to detach the handler from the client. GatsSSTLog is the silent logger
 * and discards every message.
 */
using System;
using System.Collections;
using LanroNix.Utilities;

public class GatsSSTProvider : IValueProvider, ISSTProvider
{
    public CustomURLGatsClient client;

    public GatsSSTProvider(string gatsURL, string localGatsFilename, ILog logger = null)
    {
        if (logger == null)
        {
            logger = new GatsSSTLog();
        }

        client = new CustomURLGatsClient(gatsURL, localGatsFilename, DraperUnityHttpStringPoster.GetInstance(), logger);
        client.OnRemoteDataLoaded += CallOnGatsDataLoaded;
    }

    public event Action OnGatsDataLoaded;

    private void CallOnGatsDataLoaded()
    {
        // The null check avoids an exception when the client reports loaded data while nothing has
        // subscribed.
        if (OnGatsDataLoaded != null)
        {
            OnGatsDataLoaded();
        }
    }

    public void OnDestroy()
    {
        client.OnRemoteDataLoaded -= CallOnGatsDataLoaded;
    }

    public bool HasOnlineData()
    {
        return client.HasOnlineData();
    }

    public bool HasKey(string key)
    {
        return client.ContainsKey(key);
    }

    public ICollection GetKeys()
    {
        return client.GetKeys();
    }

    public IDictionary GetDictionary()
    {
        return null;
    }

    public string GetStringProperty(string key, string defaultValue)
    {
        return client.GetStringProperty(key, defaultValue);
    }

    public int GetIntProperty(string key, int defaultValue)
    {
        return client.GetIntegerProperty(key, defaultValue);
    }

    public bool GetBoolProperty(string key, bool defaultValue)
    {
        return client.GetBooleanProperty(key, defaultValue);
    }

    public float GetFloatProperty(string key, float defaultValue)
    {
        return client.GetFloatProperty(key, defaultValue);
    }
}

class GatsSSTLog : ILog
{
    public GatsSSTLog()
    {
    }

    public void Debug(string message)
    {
    }

    public void Warning(string message)
    {
    }

    public void Error(string message)
    {
    }
}
