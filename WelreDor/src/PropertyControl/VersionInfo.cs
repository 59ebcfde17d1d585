/*
 * Stores a pair of `long` values, `From` and `To`, and reads and writes them either as two text
 * lines or as a `VersionInfo` XML element with `From` and `To` children. Each `Deserialize`
 * overload reads the format its matching `Serialize` writes.
 */
using System;
using System.Xml;
using System.IO;

namespace WelreDor.PropertyControl
{
    public class VersionInfo
    {
        public long From;
        public long To;
        
        public VersionInfo(long from, long to)
        {
            From = from;
            To = to;
        }

        public void Serialize(StreamWriter writer)
        {
            writer.WriteLine(From);
            writer.WriteLine(To);
        }
        public void Serialize(XmlWriter writer)
        {
            writer.WriteStartElement("VersionInfo");

            writer.WriteStartElement("From");
            writer.WriteValue(From);
            writer.WriteEndElement();
            writer.WriteStartElement("To");
            writer.WriteValue(To);
            writer.WriteEndElement();

            writer.WriteEndElement();

        }

        public static VersionInfo Deserialize(XmlNode optionNode)
        {
            XmlNode node = optionNode.SelectSingleNode("VersionInfo");
            // A missing `VersionInfo` element, or a missing `From` or `To` child, leaves the value
            // at -1.
            VersionInfo res = new VersionInfo(-1, -1);

            if (node == null) return res;
            XmlNode from = node.SelectSingleNode("From");
            if (from != null)
            {
                // Non-numeric text throws from `Int64.Parse`.
                res.From = Int64.Parse(from.InnerText);
            }

            XmlNode to = node.SelectSingleNode("To");
            if (to != null)
            {
                res.To = Int64.Parse(to.InnerText);
            }

            return res;
        }

        public static VersionInfo Deserialize(StreamReader reader)
        {
          
            // Lines are read in the order `Serialize(StreamWriter)` writes them. At end of stream,
            // `ReadLine` returns null and `long.Parse` throws.
            long from = long.Parse(reader.ReadLine());
            long to = long.Parse(reader.ReadLine());

            return new VersionInfo(from, to);            
        }
    }
}
