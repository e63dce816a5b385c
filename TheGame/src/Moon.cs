/*
 * Holds a moon's position as an Entity and saves or loads only its x and y coordinates as XML.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PerfectGameEngine;

namespace TheGame
{
    public class Moon : Entity
    {
        public Moon()
            : base()
        {

        }

        public override void save(System.Xml.XmlTextWriter writer)
        {
            XmlHelpWriter.write(writer, "x", m_x);
            XmlHelpWriter.write(writer, "y", m_y);
        }

        /// <summary>
        /// Reads two floats, the first into m_x and the second into m_y, which matches the x-then-y
        /// order that save writes; swapping either pair would swap the coordinates.
        /// </summary>
        public override void load(System.Xml.XmlNodeList xmlNodeList)
        {
            m_x = XmlHelpReader.readFloat(xmlNodeList);
            m_y = XmlHelpReader.readFloat(xmlNodeList);
        }
    }
}
