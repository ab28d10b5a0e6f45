// Stand-in for the SBS XML library: a parsed XML element with its tag, attributes, text and child elements.
using System.Collections.Generic;
using System.Xml;

namespace SBS.XML
{
    public class XMLNode
    {
        public string tagName = string.Empty;
        public string cdata = string.Empty;
        public Dictionary<string, string> attributes = new Dictionary<string, string>();
        public List<XMLNode> children = new List<XMLNode>();

        public bool HasAttribute(string name)
        {
            return attributes.ContainsKey(name);
        }

        /// <summary>Parses a document and returns its root element.</summary>
        public static XMLNode Parse(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            return FromElement(document.DocumentElement);
        }

        static XMLNode FromElement(XmlElement element)
        {
            XMLNode node = new XMLNode();
            node.tagName = element.Name;
            foreach (XmlAttribute attribute in element.Attributes)
            {
                node.attributes[attribute.Name] = attribute.Value;
            }
            foreach (XmlNode child in element.ChildNodes)
            {
                if (child is XmlElement)
                {
                    node.children.Add(FromElement((XmlElement)child));
                }
                else if (child.NodeType == XmlNodeType.Text || child.NodeType == XmlNodeType.CDATA)
                {
                    node.cdata += child.Value;
                }
            }
            return node;
        }
    }
}
