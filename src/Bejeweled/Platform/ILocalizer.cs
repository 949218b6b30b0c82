/*
 * Declares the text services: looking up a string by id with optional replacements, putting a
 * looked-up or given string into a UI Text or TextMeshPro label, formatting numbers and time
 * spans, and an EU country check.
 */
using System;
using System.Collections.Generic;

namespace Bejeweled.Platform
{
    public interface ILocalizer
    {
        string GetLocalizedString(string id, Dictionary<string, string> replacements = null);
        void UpdateTextWithLocalizedString(UnityEngine.UI.Text target, string id, Dictionary<string, string> replacements = null);
        void UpdateTextWithLocalizedString(TMPro.TMP_Text target, string id, Dictionary<string, string> replacements = null);
        void UpdateTextWithString(UnityEngine.UI.Text target, string text);
        void UpdateTextWithString(TMPro.TMP_Text target, string text);
        string FormatNumber(int value);
        string GetTimeString(TimeSpan span, int maxUnits, bool showZeroUnits, bool shortUnits);
        bool IsEUCountryCode();
    }
}
