/*
 * Loads the string table from a JSON resource once, at construction, and serves lookups, label
 * updates, number and duration formatting, and an EU check against a fixed list of two-letter
 * codes. Every label setter ends in UpdateTextWithString, which ignores a null target.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine;

namespace Bejeweled.Platform
{
    /// <summary>
    /// Strings from the table in Resources/Strings.json; each replacement key (braces included,
    /// e.g. "{PLAYER_NAME}") is replaced by its value, and an unknown id gives the id itself.
    /// </summary>
    public class Localizer : ILocalizer
    {
        private const string StringsResource = "Strings";

        private static readonly string[] EUCountryCodes =
        {
            "AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE",
            "IT", "LV", "LT", "LU", "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE"
        };

        private readonly Dictionary<string, string> strings;

        public Localizer()
        {
            // Resources.Load returns null when the Strings text asset is missing, so that asset
            // must exist for construction to succeed.
            TextAsset table = UnityEngine.Resources.Load<TextAsset>(StringsResource);
            strings = JsonConvert.DeserializeObject<Dictionary<string, string>>(table.text);
        }

        public string GetLocalizedString(string id, Dictionary<string, string> replacements = null)
        {
            string text;
            if (!strings.TryGetValue(id, out text))
            {
                return id;
            }
            if (replacements != null)
            {
                // Replacements apply in the dictionary's enumeration order, each to the previous
                // result, so text brought in by one value can be matched by a later key.
                foreach (KeyValuePair<string, string> replacement in replacements)
                {
                    text = text.Replace(replacement.Key, replacement.Value);
                }
            }
            return text;
        }

        public void UpdateTextWithLocalizedString(UnityEngine.UI.Text target, string id, Dictionary<string, string> replacements = null)
        {
            UpdateTextWithString(target, GetLocalizedString(id, replacements));
        }

        public void UpdateTextWithLocalizedString(TMPro.TMP_Text target, string id, Dictionary<string, string> replacements = null)
        {
            UpdateTextWithString(target, GetLocalizedString(id, replacements));
        }

        public void UpdateTextWithString(UnityEngine.UI.Text target, string text)
        {
            if (target != null)
            {
                target.text = text;
            }
        }

        public void UpdateTextWithString(TMPro.TMP_Text target, string text)
        {
            if (target != null)
            {
                target.text = text;
            }
        }

        public string FormatNumber(int value)
        {
            // Invariant culture always groups with commas whatever the device locale, e.g. 1234567
            // gives "1,234,567".
            return value.ToString("N0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The largest maxUnits units from days down to seconds, e.g. "1d 3h" (short) or
        /// "1 days 3 hours"; units that are zero are left out unless showZeroUnits.
        /// </summary>
        public string GetTimeString(TimeSpan span, int maxUnits, bool showZeroUnits, bool shortUnits)
        {
            int[] values = { span.Days, span.Hours, span.Minutes, span.Seconds };
            string[] units = shortUnits ? new[] { "d", "h", "m", "s" } : new[] { " days", " hours", " minutes", " seconds" };
            List<string> parts = new List<string>();
            // Stops after maxUnits parts. Example: 1 day, 0 hours, 5 minutes and 30 seconds with
            // maxUnits 2 gives "1d 5m", or "1d 0h" when showZeroUnits is set.
            for (int i = 0; i < values.Length && parts.Count < maxUnits; i++)
            {
                // A zero is kept only after a nonzero unit has been added, so leading zero units
                // never appear.
                if (values[i] != 0 || (showZeroUnits && parts.Count > 0))
                {
                    parts.Add(values[i] + units[i]);
                }
            }
            // A zero span, or a maxUnits of zero or less, leaves no parts and gives "0s" or "0
            // seconds".
            return parts.Count > 0 ? string.Join(" ", parts) : "0" + units[units.Length - 1];
        }

        public bool IsEUCountryCode()
        {
            // Compares the two-letter code of RegionInfo.CurrentRegion, which follows the system's
            // culture settings.
            return Array.IndexOf(EUCountryCodes, RegionInfo.CurrentRegion.TwoLetterISORegionName) >= 0;
        }
    }
}
