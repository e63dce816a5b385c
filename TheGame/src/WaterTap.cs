/*
 * Saves and loads a tap's position and on flag as XML; the flag is static, so every tap shares one
 * value and the last tap loaded sets it for all.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Xml;
using PerfectGameEngine;


namespace TheGame
{
    public class WaterTap: Entity
    {
        static bool m_on = true;
        public static bool On
        {
            get { return WaterTap.m_on; }
            set { WaterTap.m_on = value; }
        }
        public override void save(System.Xml.XmlTextWriter writer)
        {
            XmlHelpWriter.write(writer, "x", m_x);
            XmlHelpWriter.write(writer, "y", m_y);
            XmlHelpWriter.write(writer, "on", m_on);
            
        }
        public override void load(XmlNodeList xmlNodeList)
        {
            // Reads values in the order save writes them: x, y, then on.
            m_x = XmlHelpReader.readFloat(xmlNodeList);
            m_y = XmlHelpReader.readFloat(xmlNodeList);
            m_on = XmlHelpReader.readBool(xmlNodeList);
        }
       
    }
}
