/*
 * Holds the password, level and random-number parameter descriptors that make up a Servlink DA
 * security block. The XML constructor walks the security node's children, matches each by exact
 * element name against the three name constants, and turns each match into a descriptor through
 * ParseDescriptor and DataItemParser. Children with any other name are only traced. Construction
 * fails unless all three descriptors were found. The second constructor assigns the three
 * descriptors as given, with no checks.
 */
using System.Xml;
using System.Collections;
using System.Diagnostics;

namespace Obtanix.Sid.Descriptors
{
    public class ServlinkDASecurityDescriptor
    {
        public ServlinkDASecurityDescriptor(string schemaVersion, XmlNode securityNode )
        {     
             foreach (XmlNode node in securityNode.ChildNodes)
             {
                     if (node.Name.Equals(PasswordParameterName))
                     {
                        PasswordDescriptor = ParseDescriptor(schemaVersion, node);
                     }
                     else if (node.Name.Equals(LevelParameterName))
                     {
                       LevelDescriptor = ParseDescriptor(schemaVersion, node);
                     }
                     else if (node.Name.Equals(RandomNumberParameterName))
                     {
                       RandomNumberDescriptor = ParseDescriptor(schemaVersion, node);           
                     }
                     else 
                     {
                        Trace.WriteLine("Unexpected child node (" + node.Name + ") in ServlinkDASecurity in SID file.", "SID Parser");
                     }
             }

            // If a child name repeats, the later element overwrites the earlier descriptor. If any
            // one of the three is missing, the whole block is rejected.
            if(PasswordDescriptor == null || LevelDescriptor == null || RandomNumberDescriptor == null)
            {
                throw new XmlException("Invalid security protocol type.");
            }
        }

        public ServlinkDASecurityDescriptor( ParameterDescriptor passwordDescriptor, ParameterDescriptor levelDescriptor, ParameterDescriptor randomNumberDescriptor )
        {
            PasswordDescriptor = passwordDescriptor;
            LevelDescriptor = levelDescriptor;
            RandomNumberDescriptor = randomNumberDescriptor;            
        }

        private ParameterDescriptor ParseDescriptor( string schemaVersion, XmlNode dataItemNode )
        {
            // The table is filled by DataItemParser. Every entry in it is local to this call.
            Hashtable dataItems = new Hashtable();

            DataItemParser dataItemParser = new DataItemParser( schemaVersion, dataItemNode, null, dataItems, null );
            dataItemParser.ParseDataItem();

            // Only the first value the enumeration yields is returned. If the table is empty,
            // Current throws InvalidOperationException instead of returning null.
            IEnumerator iterator = dataItems.Values.GetEnumerator();
            iterator.MoveNext();

            return (ParameterDescriptor)iterator.Current;
        }

       
        public ParameterDescriptor PasswordDescriptor { get; set; }
        public ParameterDescriptor LevelDescriptor { get; set; }
        public ParameterDescriptor RandomNumberDescriptor { get; set; }


        public const string PasswordParameterName = "PasswordDataItem";
        public const string LevelParameterName = "LevelDataItem";
        public const string RandomNumberParameterName = "RandomDataItem";
    }
}
