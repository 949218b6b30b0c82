using System.Collections.Generic;

namespace LanroNix.Utilities
{
    /// <summary>
    /// Keeps the display style of the log lines of each tag.
    /// </summary>
    public static class Logger
    {
        public enum FormatStyle
        {
            Green
        }

        private static readonly Dictionary<string, FormatStyle> formats = new Dictionary<string, FormatStyle>();

        public static void SetFormat(string tag, FormatStyle style)
        {
            formats[tag] = style;
        }
    }
}
