using System.Collections.Generic;
using System.Xml;

namespace GalveRixLib
{
    /// <summary>
    /// Small XML documents for the objects that describe themselves as one element with attributes.
    /// </summary>
    public static class XMLFactory
    {
        public static XmlDocument CreateDocumentFromString(string xml, int classVersion)
        {
            XmlDocument doc = new XmlDocument() { XmlResolver = null };
            doc.LoadXml(xml);
            return doc;
        }

        public static XmlDocument CreateDocumentWithRootNode(string root, List<KeyValuePair<string, string>> attributes, int classVersion)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement element = doc.CreateElement(root);
            foreach (var attribute in attributes)
            {
                element.SetAttribute(attribute.Key, attribute.Value);
            }
            element.SetAttribute("ClassVersion", classVersion.ToString());
            doc.AppendChild(element);
            return doc;
        }
    }
}
