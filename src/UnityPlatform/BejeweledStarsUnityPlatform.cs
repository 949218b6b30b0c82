using System;
using Bejeweled.Persistence;
using UnityEngine;

namespace UnityPlatform
{
    /// <summary>
    /// What the game asks of the platform it runs on: its kind, links, and the player and install
    /// ids.
    /// </summary>
    public class BejeweledStarsUnityPlatform
    {
        private const string GeneratedGUIDKey = "GeneratedGUID";

        /// <summary>False: the host is a desktop machine, not a phone.</summary>
        public bool IsMobile()
        {
            return false;
        }

        public void OpenURL(string url, bool inApp = false)
        {
            Debug.Log("Open URL: " + url);
        }

        /// <summary>The current save ID, or null before the persistence starts.</summary>
        public string GetLocalUID()
        {
            return GamePersistableManager.PlayerID == null ? null : GamePersistableManager.PlayerID.StringValue;
        }

        /// <summary>The GUID of this install, made on first use and kept in PlayerPrefs.</summary>
        public string GetGeneratedGUID()
        {
            if (!PlayerPrefs.HasKey(GeneratedGUIDKey))
            {
                PlayerPrefs.SetString(GeneratedGUIDKey, Guid.NewGuid().ToString());
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetString(GeneratedGUIDKey);
        }
    }
}
