using System;
using System.Collections.Generic;
using Bejeweled;
using Bejeweled.Events;
using Bejeweled.Persistence;
using Lanronix.Facebook;

/// <summary>
/// The local player's saved social state: the charm tag, one charm name per slot (" " for a space).
/// </summary>
public class SocialTrackedData : Endure.Persistable<SocialTrackedData>
{
    public List<string> charmTag = new List<string>();
    public bool askForLives = true;
    public List<SentRequests> sentRequests = new List<SentRequests>();

    /// <summary>How many requests of one gift key and type the player has sent.</summary>
    [Serializable]
    public class SentRequests
    {
        public string giftKey;
        public RequestType type;
        public int count;
    }

    public static SocialTrackedData instance
    {
        get { return GamePersistableManager.GetPersistable<SocialTrackedData>(null); }
    }

    /// <summary>
    /// The tag of the player with this uid; null is the local player. No other player's tag is
    /// known, so theirs is empty.
    /// </summary>
    public List<string> GetCharmTag(string uid)
    {
        if (uid == null || uid == GamePersistableManager.PlayerID.StringValue)
        {
            return charmTag;
        }
        return new List<string>();
    }

    /// <summary>
    /// Saves the local player's new tag, an empty one included, and announces it.
    /// </summary>
    public void RecordNewCharmTag(List<string> charms)
    {
        charmTag = new List<string>(charms);
        OnDataChanged();
        App.Instance.EventManager.SendEvent(new CharmTagUpdated());
    }

    /// <summary>
    /// Today's gift for the friend: one of giftKeys, the same all day, the next key the next day;
    /// null when there are none.
    /// </summary>
    public string GetGiftOfTheDay(string uid, List<string> giftKeys)
    {
        if (giftKeys == null || giftKeys.Count == 0)
        {
            return null;
        }
        int day = (App.Platform.TimeOfDayClock.CurrentTime.ToLocalTime().Date - new DateTime(1970, 1, 1)).Days;
        uint hash = 2166136261;
        foreach (char c in uid ?? string.Empty)
        {
            hash = (hash ^ c) * 16777619;
        }
        return giftKeys[(int)((hash + (uint)day) % (uint)giftKeys.Count)];
    }

    public void RecordRequestSent(string giftKey, int amount, RequestType type)
    {
        SentRequests sent = sentRequests.Find(s => s.giftKey == giftKey && s.type == type);
        if (sent == null)
        {
            sent = new SentRequests { giftKey = giftKey, type = type };
            sentRequests.Add(sent);
        }
        sent.count += amount;
        OnDataChanged();
    }

    /// <summary>Whether the player may ask friends for lives; a failed ask allows it again.</summary>
    public void SetAskForLives(bool allowed)
    {
        askForLives = allowed;
        OnDataChanged();
    }
}
