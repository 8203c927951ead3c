/*
 * Converts objects to and from XML text with an XmlSerializer built per call for the given type.
 * Deserialization reads the string as UTF-8 bytes. Serialization writes indented XML into memory
 * and decodes it as UTF-8.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.Xml;

namespace GalveRixLib
{
    public static class XSerializer
    {
        public static object DeSerialize(Type type, string Xml)
        {
            // The name argument is ignored, so both overloads behave alike.
            return DeSerialize(type, Xml, "");
        }
        public static object DeSerialize(Type type, string Xml, string name)
        {
            XmlSerializer newS = new XmlSerializer(type);
            MemoryStream memStream = new MemoryStream(UTF8Encoding.UTF8.GetBytes(Xml));
            return newS.Deserialize(memStream);
        }
        public static string Serialize(Type type, object o)
        {
            XmlSerializer newS = new XmlSerializer(type);
            MemoryStream memStream = new MemoryStream();
            XmlWriterSettings xws = new XmlWriterSettings();
            xws.Indent = true;
            // The writer is disposed before ToArray so that all buffered output reaches the
            // stream.
            using (XmlWriter w = XmlWriter.Create(memStream, xws))
            {
                newS.Serialize(w, o);
            }
            byte[] buffer = memStream.ToArray();
            memStream.Close();
            return UTF8Encoding.UTF8.GetString(buffer, 0, buffer.Length);
        }
    }
}
