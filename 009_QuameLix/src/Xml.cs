/*
 * Static helpers that escape and unescape text by passing it through a throwaway XmlDocument, and
 * that read, set or create attributes and element paths on an existing document. The path-based
 * SetAttribute and AddChild walk slash-separated names and reuse the first matching child at each
 * step, so repeated calls don't duplicate nodes.
 */
using System;
using System.Xml;
using System.Web;

namespace QuameLix
{
	class Xml
	{
		/// <summary>
		/// Encodes string using XML
		/// </summary>
		/// <param name="unescaped"></param>
		/// <returns></returns>
		static internal string XmlEscape(string unescaped)
		{
			// Setting InnerText and reading InnerXml lets the DOM do the escaping, so "a<b" comes
			// back as "a&lt;b".
			XmlDocument doc = new XmlDocument();
			XmlElement node = doc.CreateElement("root");
			node.InnerText = unescaped;
			return node.InnerXml;
		}

		/// <summary>
		/// The input is parsed as markup, so "a&amp;lt;b" returns "a&lt;b", and malformed input
		/// makes the InnerXml setter throw XmlException.
		/// </summary>
		static internal string XmlUnescape(string escaped)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement node = doc.CreateElement("root");
			node.InnerXml = escaped;
			return node.InnerText;
		}

        /// <summary>
        /// Because of the double encoding, callers must decode twice to get the original text back.
        /// </summary>
        public static string XmlEncode(string input)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml("<foo/>");
            // The input is HTML-attribute-encoded first and then XML-escaped, so "&" becomes
            // "&amp;amp;".
            xmlDoc.DocumentElement.InnerText = HttpUtility.HtmlAttributeEncode(input);
            string s = xmlDoc.DocumentElement.InnerXml;

            return s;
        }

        public static string GetXmlValueDef(XmlNode node, string attr, string def)
		{
			if (node == null)
				return def;

			// This returns def only when the node or the attribute is missing, so an attribute
			// that exists but is empty returns "".
			if (node.Attributes[attr] == null)
				return def;
			return node.Attributes[attr].Value;
		}

		public static void SetAttribute(XmlDocument doc, XmlNode node, string attr, string val)
		{
			// (in case node is a document)
			if (node is XmlDocument) node = (node as XmlDocument).DocumentElement;
			// Nodes that are not elements, once a document has been swapped for its root, are left
			// untouched without error.
			if (node.NodeType == XmlNodeType.Element)
			{
				XmlAttribute nodeAttr = node.Attributes[attr];
				// (create attribute if it doesn't exist)
				if (nodeAttr == null)
				{
					nodeAttr = doc.CreateAttribute(attr);
					node.Attributes.Append(nodeAttr);
				}
				nodeAttr.Value = val;
			}
		}

		public static void SetAttribute(XmlDocument doc, string nodePath, string attr, string val)
		{
			XmlNode node = doc;
			foreach (string item in nodePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				// Each segment is evaluated as an XPath expression against the current node. For
				// "cfg/app" on an empty document, this creates <cfg><app/></cfg>, and a second
				// call finds both nodes.
				XmlNode node2 = node.SelectSingleNode(item);
				if (node2 == null)
				{
					node2 = doc.CreateElement(item);
					node.AppendChild(node2);
				}
				node = node2;
			}
			//(set the attribute)
			SetAttribute(doc, node, attr, val);
		}

		public static void RemoveAttribute(XmlDocument doc, XmlNode node, string attr)
		{
			XmlAttribute nodeAttr = node.Attributes[attr];
			if (nodeAttr != null)
				node.Attributes.Remove(nodeAttr);
		}

		internal static void AddChild(System.Xml.XmlDocument doc, string nodePath)
		{
			//"/" - root
			System.Xml.XmlNode node = doc;

			foreach (string nodeName in nodePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				System.Xml.XmlNode node2 = node.SelectSingleNode(nodeName);
				if (node2 == null)
				{
					node2 = doc.CreateElement(nodeName);
					node.AppendChild(node2);
				}
				node = node2;
			}
		}

		internal static string GetNodeValueDef(XmlNode node, string def)
		{
			// InnerText joins all descendant text, so an empty element yields "" rather than def.
			if (node != null)
				return node.InnerText;
			return def;
		}
	}
}
