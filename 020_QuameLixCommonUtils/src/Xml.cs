using System;
using System.Xml;
using System.Xml.Linq;

namespace QuameLix.CommonUtils
{
    /// <summary>
    /// Attribute helpers for XML settings documents; the path-based setter creates any missing
    /// elements along the way.
    /// </summary>
    public static class Xml
    {
        /// <summary>
        /// The attribute's value, or def when the node is null or has no such attribute.
        /// </summary>
        public static string GetXmlValueDef(XmlNode node, string attr, string def)
        {
            if (node == null || node.Attributes == null)
                return def;
            var xAttr = node.Attributes[attr];
            return xAttr == null ? def : xAttr.Value;
        }

        public static string GetXmlValueDef(XElement el, string attr, string def)
        {
            if (el == null)
                return def;
            var xAttr = el.Attribute(attr);
            return xAttr == null ? def : xAttr.Value;
        }

        /// <summary>
        /// Sets (creating it when missing) the attribute of an element; a document stands for its root
        /// element, and other kinds of node are left alone.
        /// </summary>
        public static void SetAttribute(XmlDocument doc, XmlNode node, string attr, string val)
        {
            if (node is XmlDocument) node = ((XmlDocument)node).DocumentElement;
            if (node == null || node.NodeType != XmlNodeType.Element)
                return;
            if (doc == null) doc = node.OwnerDocument;
            var nodeAttr = node.Attributes[attr];
            if (nodeAttr == null)
            {
                nodeAttr = doc.CreateAttribute(attr);
                node.Attributes.Append(nodeAttr);
            }
            nodeAttr.Value = val;
        }

        /// <summary>
        /// Walks nodePath ("a/b/c", from the document) creating the missing elements, sets the
        /// attribute on the last one and returns it.
        /// </summary>
        public static XmlNode SetAttribute(XmlDocument doc, string nodePath, string attr, string val)
        {
            XmlNode node = doc;
            foreach (var item in (nodePath ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var next = node.SelectSingleNode(item);
                if (next == null)
                {
                    next = doc.CreateElement(item);
                    node.AppendChild(next);
                }
                node = next;
            }
            SetAttribute(doc, node, attr, val);
            return node;
        }
    }
}
