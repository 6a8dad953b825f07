// Stand-in for Unity's UnityEngine.ColorUtility (same parsing rules).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class ColorUtility
    {
        private static readonly Dictionary<string, uint> NamedColors = new Dictionary<string, uint>
        {
            { "red", 0xFF0000FF },
            { "cyan", 0x00FFFFFF },
            { "blue", 0x0000FFFF },
            { "darkblue", 0x0000A0FF },
            { "lightblue", 0xADD8E6FF },
            { "purple", 0x800080FF },
            { "yellow", 0xFFFF00FF },
            { "lime", 0x00FF00FF },
            { "fuchsia", 0xFF00FFFF },
            { "white", 0xFFFFFFFF },
            { "silver", 0xC0C0C0FF },
            { "grey", 0x808080FF },
            { "black", 0x000000FF },
            { "orange", 0xFFA500FF },
            { "brown", 0xA52A2AFF },
            { "maroon", 0x800000FF },
            { "green", 0x008000FF },
            { "olive", 0x808000FF },
            { "navy", 0x000080FF },
            { "teal", 0x008080FF },
            { "aqua", 0x00FFFFFF },
            { "magenta", 0xFF00FFFF },
        };

        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            uint rgba;
            if (TryParse(htmlString, out rgba))
            {
                color = new Color(
                    ((rgba >> 24) & 0xFF) / 255f,
                    ((rgba >> 16) & 0xFF) / 255f,
                    ((rgba >> 8) & 0xFF) / 255f,
                    (rgba & 0xFF) / 255f);
                return true;
            }
            color = new Color(0f, 0f, 0f, 0f);
            return false;
        }

        private static bool TryParse(string text, out uint rgba)
        {
            rgba = 0;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            if (text[0] != '#')
            {
                return NamedColors.TryGetValue(text.ToLowerInvariant(), out rgba);
            }
            string digits = text.Substring(1);
            if (digits.Length == 3 || digits.Length == 4)
            {
                string expanded = "";
                foreach (char c in digits)
                {
                    expanded += new string(c, 2);
                }
                digits = expanded;
            }
            if (digits.Length == 6)
            {
                digits += "FF";
            }
            if (digits.Length != 8)
            {
                return false;
            }
            foreach (char c in digits)
            {
                if (!Uri.IsHexDigit(c))
                {
                    return false;
                }
            }
            rgba = uint.Parse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return true;
        }
    }
}
