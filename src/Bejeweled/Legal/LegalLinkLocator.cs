/*
 * Builds the privacy and user agreement page addresses by placing the current UI culture's
 * two-letter language code between the site root and the page path.
 */
using System.Globalization;

namespace Bejeweled.Legal
{
    /// <summary>The legal pages in the device's language.</summary>
    public class LegalLinkLocator
    {
        private const string LegalSite = "https://legal.example.com/";

        public string GetPaCPLink()
        {
            return LegalSite + Language() + "/privacy-and-cookie-policy";
        }

        public string GetUALink()
        {
            return LegalSite + Language() + "/user-agreement";
        }

        private static string Language()
        {
            // Follows the UI culture, not the formatting culture; the invariant culture yields
            // "iv".
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        }
    }
}
