/*
 * Holds server-side tunables parsed from an SSTData JSON document. The constructor reads a cached
 * copy from a file beside the app, and Update fetches the URL through IHttp. A successful fetch
 * replaces the data, rewrites the file and raises OnRemoteDataLoaded. Typed getters read SSTData,
 * string lookups read a name-to-text map, and all of them return their defaults while nothing has
 * been parsed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace LanroNix.Utilities
{
    /// <summary>
    /// Server-side tunables fetched from one URL (an SSTData document) and kept in a local file, which serves the
    /// getters at start until the first fetch succeeds. The first fetch waits for Update().
    /// </summary>
    public class CustomURLGatsClient
    {
        private readonly string url;
        private readonly string localPath;
        private readonly IHttp http;
        private readonly ILog logger;

        /// <summary>
        /// Assigned together with texts, and only after a whole document parses, so a failed load
        /// keeps the previous pair.
        /// </summary>
        private SSTData data;
        // Every entry's value as text, so that a typed entry can be read as a string (CSV lists, "<key>_useSwrve").
        private Dictionary<string, string> texts;
        private bool hasOnlineData;
        private bool requesting;

        public event Action OnRemoteDataLoaded;

        public CustomURLGatsClient(string url, string localFilename, IHttp http, ILog logger)
        {
            this.url = url;
            this.http = http;
            this.logger = logger;
            localPath = Path.Combine(AppContext.BaseDirectory, localFilename);

            // An unreadable local file is only logged; data stays null and every getter returns
            // its default.
            if (File.Exists(localPath) && !Load(File.ReadAllText(localPath)))
            {
                logger.Warning("SST: could not parse the local file " + localPath);
            }
        }

        public void Update()
        {
            // One request at a time: calls made before the callback runs do nothing.
            if (requesting)
            {
                return;
            }
            requesting = true;

            // A local document has no query: drop the cache-busting timestamp.
            string address = url;
            int query = url.LastIndexOf('?');
            // Only file URLs are cut, at the last '?', and everything from there on is dropped;
            // other URLs are sent unchanged.
            if (url.StartsWith("file://") && query > 0)
            {
                address = url.Substring(0, query);
            }

            http.Get(address, delegate(int status, string body)
            {
                requesting = false;
                // A failed status or an unparsable body keeps the data already held, since Load
                // replaces it only on success.
                if (status != 200 || !Load(body))
                {
                    logger.Warning("SST: no tunables from " + address + " (status " + status + ")");
                    return;
                }

                // A failed write is only logged; the new data is already in use and the event
                // still fires.
                try
                {
                    File.WriteAllText(localPath, body);
                }
                catch (Exception e)
                {
                    logger.Error("SST: could not write " + localPath + ": " + e.Message);
                }

                hasOnlineData = true;
                if (OnRemoteDataLoaded != null)
                {
                    OnRemoteDataLoaded();
                }
            });
        }

        public bool HasOnlineData()
        {
            return hasOnlineData;
        }

        public bool ContainsKey(string key)
        {
            // Checks texts, which holds the names of every type, so a key with only an int entry
            // still counts.
            return data != null && texts.ContainsKey(key);
        }

        public ICollection GetKeys()
        {
            return data == null ? null : data.GetKeys();
        }

        public string GetStringProperty(string key, string defaultValue)
        {
            string value;
            // Any typed entry reads as text too, e.g. int 5 gives "5" and bool true gives "True".
            return data != null && texts.TryGetValue(key, out value) ? value : defaultValue;
        }

        public int GetIntegerProperty(string key, int defaultValue)
        {
            return data == null ? defaultValue : data.GetIntValue(key, defaultValue);
        }

        public bool GetBooleanProperty(string key, bool defaultValue)
        {
            return data == null ? defaultValue : data.GetBoolValue(key, defaultValue);
        }

        public float GetFloatProperty(string key, float defaultValue)
        {
            return data == null ? defaultValue : data.GetFloatValue(key, defaultValue);
        }

        private bool Load(string text)
        {
            // JsonDecode returns null for malformed text, and a top-level array or plain value is
            // not a Hashtable, so both fail here.
            Hashtable document = JSON.JsonDecode(text) as Hashtable;
            if (document == null)
            {
                return false;
            }

            try
            {
                SSTData parsed = new SSTData();
                Dictionary<string, string> parsedTexts = new Dictionary<string, string>();
                parsed.IntProperties = Units<SSTData.IntDataUnit, int>(document["IntProperties"], parsedTexts);
                parsed.BoolProperties = Units<SSTData.BoolDataUnit, bool>(document["BoolProperties"], parsedTexts);
                parsed.FloatProperties = Units<SSTData.FloatDataUnit, float>(document["FloatProperties"], parsedTexts);
                // Strings last: a string entry wins over a typed entry of the same name.
                parsed.StringProperties = Units<SSTData.StringDataUnit, string>(document["StringProperties"], parsedTexts);
                data = parsed;
                texts = parsedTexts;
                return true;
            }
            catch (Exception)
            {
                // A missing or non-array section only leaves that array null. A missing name, a
                // malformed entry or a failed conversion throws and rejects the whole document.
                return false;
            }
        }

        private static TUnit[] Units<TUnit, T>(object entries, Dictionary<string, string> texts)
            where TUnit : SSTData.SSTDataUnit<T>, new()
        {
            ArrayList list = entries as ArrayList;
            if (list == null)
            {
                return null;
            }

            TUnit[] units = new TUnit[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                Hashtable entry = (Hashtable)list[i];
                TUnit unit = new TUnit();
                unit.name = (string)entry["name"];
                // JSON numbers arrive as int, long or double. ChangeType rounds, so 2.5 in the int
                // section becomes 2, and a value out of range throws.
                unit.value = (T)Convert.ChangeType(entry["value"], typeof(T), CultureInfo.InvariantCulture);
                // A later entry with the same name overwrites the earlier one's text.
                texts[unit.name] = Convert.ToString(unit.value, CultureInfo.InvariantCulture);
                units[i] = unit;
            }
            return units;
        }
    }
}
