/*
 * Writes one <nodeName>value</nodeName> element per call. XmlWriter.WriteValue formats numbers and
 * booleans in XML schema form, which XmlHelpReader's invariant float parse and Convert.ToBoolean
 * read back.
 */
using System.Xml;

namespace PerfectGameEngine
{
    public class XmlHelpWriter
    {
        public static void write<T>(XmlWriter writer, string nodeName, T nodeValue)
        {
            writer.WriteStartElement(nodeName);
            writer.WriteValue(nodeValue);
            writer.WriteEndElement();
        }
    }
}
