// Stand-in for UnityEngine.ColorUtility (colour <-> HTML hex strings).
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>Reads and writes colours as "#RRGGBB[AA]" / "#RGB[A]" hex strings.</summary>
    public static class ColorUtility
    {
        public static string ToHtmlStringRGB(Color color)
        {
            return Byte(color.r).ToString("X2") + Byte(color.g).ToString("X2") + Byte(color.b).ToString("X2");
        }

        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 1f);
            // Any string without a leading '#' fails here, whereas Unity also accepts colour names
            // such as red.
            if (string.IsNullOrEmpty(htmlString) || htmlString[0] != '#')
            {
                return false;
            }
            string hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                string wide = "";
                foreach (char c in hex)
                {
                    wide += new string(c, 2);
                }
                hex = wide;
            }
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out _))
            {
                return false;
            }
            float[] ch = new float[4] { 1f, 1f, 1f, 1f };
            for (int i = 0; i < hex.Length / 2; i++)
            {
                ch[i] = Convert.ToInt32(hex.Substring(i * 2, 2), 16) / 255f;
            }
            color = new Color(ch[0], ch[1], ch[2], ch[3]);
            return true;
        }

        private static int Byte(float channel) => Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f);
    }
}
