/*
 * Command-line tool that takes a SID file and an optional map file and writes to the console what
 * the library reads from them. Main checks the argument count, then calls PrintSid and, with a
 * second argument, PrintMap, turning XML and format errors into a message and exit code 1.
 * PrintSid loads the SID XML and prints its attributes, the structures gathered from its Structure
 * elements and an optional security element. PrintMap deserializes the map's source sets and
 * prints their sources and conversions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Obtanix.Sid.Descriptors;
using Obtanix.SidParameterMapper;

namespace Obtanix.Example
{
    /// <summary>
    /// Prints what the library reads from a SID file and, when one is given, from a map file.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exit code 2 means wrong usage: zero arguments or more than two.
            if (args.Length < 1 || args.Length > 2)
            {
                Console.Error.WriteLine("usage: 001_Obtanix.Example <sid file> [<map file>]");
                return 2;
            }
            // Only XmlException and FormatException are caught, giving exit code 1; any other
            // exception, such as XmlDocument.Load's FileNotFoundException for a missing file,
            // leaves Main uncaught.
            try
            {
                PrintSid(args[0]);
                if (args.Length == 2)
                {
                    PrintMap(args[1]);
                }
                return 0;
            }
            catch (Exception exception) when (exception is XmlException || exception is FormatException)
            {
                Console.Error.WriteLine(exception.Message);
                return 1;
            }
        }

        private static void PrintSid(string sidFile)
        {
            XmlDocument document = new XmlDocument();
            document.Load(sidFile);
            SidAttributesDescriptor attributes = new SidAttributesDescriptor(document.DocumentElement);
            Console.WriteLine("Specification: " + attributes.Specification);
            Console.WriteLine("Identifier: " + attributes.Identifier);
            Console.WriteLine("Description: " + attributes.ApplicationDescription);
            Console.WriteLine("Handle size: " + attributes.HandleSize);
            Console.WriteLine("Most significant byte first: " + attributes.IsMostSignificantByteFirst);

            // The schema version is passed on as text to every parser below.
            string schemaVersion = attributes.SidSpecVersion.ToString();
            // One dictionary is shared by every Structure element's Parse call, each call with a
            // fresh Hashtable and an empty string; whatever the dictionary holds afterwards is
            // printed in its enumeration order.
            Dictionary<string, StructureDescriptor> structures = new Dictionary<string, StructureDescriptor>();
            // SelectNodes with a bare name matches only direct children of the root element, so
            // only those Structure elements are passed to Parse here.
            foreach (XmlNode structureNode in document.DocumentElement.SelectNodes("Structure"))
            {
                StructureDescriptor.Parse(structureNode, schemaVersion, structures, new Hashtable(), string.Empty);
            }
            foreach (StructureDescriptor structure in structures.Values)
            {
                Console.WriteLine("Structure {0}, {1} bytes", structure.Name, structure.ByteCount);
                foreach (StructureFieldDescriptor field in structure.Fields)
                {
                    Console.WriteLine("  {0}: {1}, units: {2}, {3} bytes", field.Name, field.DataTypeDescriptor.GetType().Name, field.Units, field.DataTypeDescriptor.ByteCount);
                }
            }

            // The security element is optional; without it nothing is printed for security.
            XmlNode securityNode = document.DocumentElement.SelectSingleNode("ServlinkDASecurity");
            if (securityNode != null)
            {
                ServlinkDASecurityDescriptor security = new ServlinkDASecurityDescriptor(schemaVersion, securityNode);
                Console.WriteLine("Security: password {0}, level {1}, random number {2}",
                    security.PasswordDescriptor.Name, security.LevelDescriptor.Name, security.RandomNumberDescriptor.Name);
            }
        }

        private static void PrintMap(string mapFile)
        {
            MapDocumentReader reader = new MapDocumentReader(mapFile);
            // The finally block disposes the reader even when deserialization throws.
            try
            {
                SidSourceSetElements sets = (SidSourceSetElements)new XmlSerializer(typeof(SidSourceSetElements)).Deserialize(reader.XmlRead);
                foreach (SidSourceSetElement set in sets)
                {
                    Console.WriteLine("Sources:");
                    foreach (SidSourceElement source in set.SidSources)
                    {
                        Console.WriteLine("  " + source.Specification);
                    }
                    Console.WriteLine("Conversions:");
                    foreach (ConversionElement conversion in set.Conversions)
                    {
                        Console.WriteLine("  {0} -> {1}", conversion.FromParameter, conversion.ToParameter);
                    }
                }
            }
            finally
            {
                reader.Dispose();
            }
        }
    }
}
