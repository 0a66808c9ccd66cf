/*
 * Builds the label's shown text and its links from RawText, a string holding HTML anchors. Setting
 * RawText stores the string and rebuilds everything: each anchor's tags are cut out, its inner
 * text is kept, and a link is recorded over that text. Text outside the anchors is copied as it
 * stands.
 */
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace QuameLix.ControlLibrary
{
    /// <summary>
    /// A LinkLabel whose text and links come from RawText, a string holding HTML anchors:
    /// "Name - &lt;a name='switchAccount'&gt;Switch&lt;/a&gt;" shows "Name - Switch" with one link whose
    /// LinkData is "switchAccount" (the href when there is one, else the name) and whose Name is the
    /// anchor's name.
    /// </summary>
    public class LinkLabelEx : LinkLabel
    {
        private static readonly Regex AnchorRegex = new Regex(
            "<a\\s+(?<attr>[^>]*)>(?<text>.*?)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        /// <summary>
        /// Matches only href and name, with a double-quoted, single-quoted or bare value; if an
        /// attribute repeats, the last one wins.
        /// </summary>
        private static readonly Regex AttrRegex = new Regex(
            "(?<name>href|name)\\s*=\\s*(?:\"(?<val>[^\"]*)\"|'(?<val>[^']*)'|(?<val>[^\\s>]+))", RegexOptions.IgnoreCase);

        private string _rawText;

        [DefaultValue(null)]
        [Category("Appearance")]
        public string RawText
        {
            get { return _rawText; }
            set
            {
                _rawText = value;
                ApplyRawText();
            }
        }

        private void ApplyRawText()
        {
            var raw = _rawText ?? string.Empty;
            var text = new StringBuilder();
            var links = new System.Collections.Generic.List<Link>();
            int pos = 0;
            foreach (Match m in AnchorRegex.Matches(raw))
            {
                // Copies the plain text between the previous anchor and this one.
                text.Append(raw, pos, m.Index - pos);
                var linkText = m.Groups["text"].Value;
                string href = null, name = null;
                foreach (Match a in AttrRegex.Matches(m.Groups["attr"].Value))
                {
                    if (a.Groups["name"].Value.ToLowerInvariant() == "href") href = a.Groups["val"].Value;
                    else name = a.Groups["val"].Value;
                }
                // The start is taken before the link text is appended, so it is an offset into the
                // shown text: "Name - <a name='x'>Switch</a>" gives start 7, length 6.
                links.Add(new Link(text.Length, linkText.Length, href ?? name) { Name = name });
                text.Append(linkText);
                pos = m.Index + m.Length;
            }
            // Copies the text after the last anchor.
            text.Append(raw, pos, raw.Length - pos);

            Text = text.ToString();
            Links.Clear();
            if (links.Count == 0)
            {
                // With no anchors, the link area is empty, so no part of the text shows as a link.
                LinkArea = new LinkArea(0, 0);
                return;
            }
            foreach (var link in links)
            {
                Links.Add(link);
            }
        }
    }
}
