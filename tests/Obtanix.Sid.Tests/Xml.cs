/*
 * Parse returns the root element of a string loaded into a new XmlDocument. RoundTrip writes a
 * value with DataContractSerializer, given extra known types, and reads a new instance back.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace Obtanix.Sid.Tests
{
    internal static class Xml
    {
        public static XmlElement Parse(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            return document.DocumentElement;
        }

        public static T RoundTrip<T>(T value, params System.Type[] knownTypes)
        {
            DataContractSerializer serializer = new DataContractSerializer(typeof(T), knownTypes);
            MemoryStream stream = new MemoryStream();
            serializer.WriteObject(stream, value);
            // Rewinds so ReadObject starts at the beginning of what WriteObject wrote.
            stream.Position = 0;
            return (T)serializer.ReadObject(stream);
        }
    }
}
