/*
 * Static XML helpers, most of which forward to QuameLix CommonUtils or ControlLibrary. Defined
 * locally: setting an existing XElement attribute, removing an XmlNode attribute, creating a
 * slash-separated element path, reading node text with a default, serializing a document, and
 * building XPath string literals that may contain quotes.
 */
using System;
using System.Collections.Generic;

using System.Xml;
using System.IO;

namespace BriviRa.Quamelix.AddinFramework
{
    public class Xml
    {
        public Xml() { }
        
        public static string XmlEscape(string unescaped)
        {
            return QuameLix.ControlLibrary.Utils.XmlEscape(unescaped);
        }

        public static string XmlUnescape(string escaped)
        {
            return QuameLix.ControlLibrary.Utils.XmlUnescape(escaped);
        }

        /// <summary>
        /// The input attribute-encoded once. For example, "&amp;" becomes "&amp;amp;".
        /// </summary>
        public static string XmlEncode(string input)
        {
            return System.Web.HttpUtility.HtmlAttributeEncode(input);
        }

        public static string GetXmlValueDef(XmlNode node, string attr, string def)
        {
            return QuameLix.CommonUtils.Xml.GetXmlValueDef(node, attr, def);
        }

        internal static string GetXmlValueDef(System.Xml.Linq.XElement el, string attr, string def)
        {
            return QuameLix.CommonUtils.Xml.GetXmlValueDef(el, attr, def);
        }

        /// <summary>
        /// Only updates an attribute that already exists. A missing attribute is not created.
        /// </summary>
        public static void SetAttribute(System.Xml.Linq.XElement el, string attr, string val)
        {
            System.Xml.Linq.XAttribute attribute = el.Attribute(attr);
            if (attribute != null) { attribute.SetValue(val); }
        }

        public static void SetAttribute(XmlDocument doc, string attr, string val)
        {
            SetAttribute(doc, doc.DocumentElement, attr, val);
        }

        /// <summary>
        /// Uses the node's OwnerDocument as the document argument of the four-argument overload.
        /// </summary>
        public static void SetAttribute(XmlNode node, string attr, string val)
        {
            SetAttribute(node.OwnerDocument, node, attr, val);
        }

        public static void SetAttribute(XmlDocument doc, XmlNode node, string attr, string val)
        {
            QuameLix.CommonUtils.Xml.SetAttribute(doc, node, attr, val);
        }

        public static XmlNode SetAttribute(XmlDocument doc, string nodePath, string attr, string val)
        {
            return QuameLix.CommonUtils.Xml.SetAttribute(doc, nodePath, attr, val);
        }

        /// <summary>
        /// Does nothing when the node has no attribute by that name.
        /// </summary>
        public static void RemoveAttribute(XmlDocument doc, XmlNode node, string attr)
        {
            XmlAttribute xAttr = node.Attributes[attr];
            if (xAttr != null)
            {
                XmlAttribute retAttr = node.Attributes.Remove(xAttr);
            }
        }

        /// <summary>
        /// Walks the path from the document, creating each missing element under the current node.
        /// Empty segments are dropped, so "/a//b/" acts like "a/b". For "config/items" with config
        /// present, only items is created under it. Each segment is evaluated as an XPath relative
        /// to the current node, so the first matching child is reused.
        /// </summary>
        internal static void AddChild(XmlDocument doc, string nodePath)
        {
            XmlNode parentNode = doc;
            foreach (var n in nodePath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                XmlNode node = parentNode.SelectSingleNode(n);
                if (node == null)
                {
                    node = doc.CreateElement(n);
                    XmlNode appendNode = parentNode.AppendChild(node);
                }
                parentNode = node;
            }
        }

        /// <summary>
        /// A null node yields the default value. Otherwise its InnerText is returned.
        /// </summary>
        internal static string GetNodeValueDef(XmlNode node, string def)
        {
            return node == null ? def : node.InnerText;
        }

        /// <summary>
        /// Writes the document through an XmlTextWriter into a StringWriter and returns the
        /// accumulated text.
        /// </summary>
        internal static string GetXMLAsString(XmlDocument myxml)
        {
            StringWriter sw = new StringWriter();
            XmlTextWriter xw = new XmlTextWriter(sw);
            myxml.WriteTo(xw);
            return sw.ToString();
        }

        /// <summary>
        /// XPath 1.0 string literals cannot escape a quote character. Any input holding ' or " is
        /// therefore split at each quote into a concat call. "O'Neil" becomes concat('O', "'",
        /// 'Neil'). A leading quote yields an empty first piece.
        /// </summary>
        internal static string GenerateConcatForXPath(string a_xPathQueryString)
        {
            string xPathConcatString = string.Empty;

            string remainingValue = a_xPathQueryString;
            char[] quoteCharArr = new char[] { '\'', '"' };
            int quoteIndex = remainingValue.IndexOfAny(quoteCharArr);

            if (quoteIndex == -1)  //No Quotes found in the string.  Return the original string wrapped in single quotes.
            {
                xPathConcatString = "'" + remainingValue + "'";
            }
            else //Quote Found.
            {
                xPathConcatString = "concat(";

                while (quoteIndex != -1)
                {
                    string subString = remainingValue.Substring(0, quoteIndex);
                    xPathConcatString += "'" + subString + "', ";
                    if (remainingValue.Substring(quoteIndex, 1) == "'")
                    {
                        xPathConcatString += "\"'\", ";
                    }
                    else
                    {
                        xPathConcatString += "'\"', ";
                    }
                    // Moves past the quote just handled, so the next search starts after it.
                    remainingValue = remainingValue.Substring(quoteIndex + 1, remainingValue.Length - quoteIndex - 1);
                    quoteIndex = remainingValue.IndexOfAny(quoteCharArr);
                }

                xPathConcatString = xPathConcatString + "'" + remainingValue + "')";
            }
            return xPathConcatString;
        }
    }
}
