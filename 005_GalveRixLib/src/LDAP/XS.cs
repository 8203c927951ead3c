using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace LDAP
{
    public class XS
    {

        public static object DeSerialize(Type type, string Xml)
        {
            XmlSerializer serializer = new XmlSerializer(type);
            MemoryStream stmReader = new
                System.IO.MemoryStream(Encoding.UTF8.GetBytes(Xml));
            // DTDs are refused and no external resolver is used, so the document cannot pull in
            // external entities.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            XmlReader reader = XmlReader.Create(stmReader, settings);
            return serializer.Deserialize(reader);

        }

        /// <summary>
        /// Serializes into a byte stream and decodes it as UTF-8, the serializer's default
        /// encoding, so DeSerialize can read the string back.
        /// </summary>
        public static string Serialize(Type type, object o)
        {
            XmlSerializer serializer = new XmlSerializer(type);
            MemoryStream stmWriter = new MemoryStream();
            serializer.Serialize(stmWriter, o);
            byte[] abyt = stmWriter.ToArray();
            stmWriter.Close();
            return Encoding.UTF8.GetString(abyt, 0, abyt.Length);
        }
    }
}
