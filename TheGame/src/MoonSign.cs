/*
 * Saves a moon sign's position to XML as x then y, and loads two floats back into the same fields
 * in that order.
 */
using PerfectGameEngine;

namespace TheGame
{
    public class MoonSign : Entity
    {
        public override void save(System.Xml.XmlTextWriter writer)
        {
            XmlHelpWriter.write(writer, "x", m_x);
            XmlHelpWriter.write(writer, "y", m_y);
        }

        public override void load(System.Xml.XmlNodeList xmlNodeList)
        {
            m_x = XmlHelpReader.readFloat(xmlNodeList);
            m_y = XmlHelpReader.readFloat(xmlNodeList);
        }
    }
}
