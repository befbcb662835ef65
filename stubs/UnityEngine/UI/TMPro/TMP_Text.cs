// Stand-in for TMPro.TMP_Text, TextMeshProUGUI, TMP_TextInfo and TMP_LinkInfo (TextMesh Pro text).
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>Text with rich-text tags. Keeps the text; its link tags are read into textInfo. Nothing is laid out.</summary>
    public class TMP_Text : MaskableGraphic
    {
        private static readonly Regex s_LinkTag = new Regex("<link=\"?([^\">]*)\"?>(.*?)</link>", RegexOptions.Singleline);

        [SerializeField] protected string m_text = "";

        public virtual string text { get => m_text; set => m_text = value; }

        /// <summary>What is known of the text without a layout: its links, in order.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                var links = new List<TMP_LinkInfo>();
                foreach (Match match in s_LinkTag.Matches(m_text ?? ""))
                {
                    links.Add(new TMP_LinkInfo(match.Groups[1].Value));
                }
                return new TMP_TextInfo { linkInfo = links.ToArray(), linkCount = links.Count };
            }
        }
    }

    /// <summary>TextMesh Pro text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>Information about a text.</summary>
    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo;
        public int linkCount;
    }

    /// <summary>One &lt;link&gt; of a text.</summary>
    public struct TMP_LinkInfo
    {
        private readonly string m_Id;

        internal TMP_LinkInfo(string id)
        {
            m_Id = id;
        }

        public string GetLinkID() => m_Id;
    }

    /// <summary>
    /// Text hit tests. Without a layout a link's glyphs have no place, so each link is taken to span the
    /// whole text rect: a point inside the rect hits the first link, if any.
    /// </summary>
    public static class TMP_TextUtilities
    {
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            if (text.textInfo.linkCount == 0)
            {
                return -1;
            }
            return RectTransformUtility.RectangleContainsScreenPoint(text.rectTransform, position, camera) ? 0 : -1;
        }
    }
}
