using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Physics2DDotNet;
using Physics2DDotNet.Shapes;
using System.Xml;

namespace PerfectGameEngine
{
    /// <summary>
    /// A help sign entity that holds the name of a help image and its position.
    /// </summary>
    public class HelpSign : Entity
    {
        /// <summary>
        /// Saved to XML but not read back by load, so it is empty after loading.
        /// </summary>
        private string m_helpImageName;     // The path to the image of which the use should see.
        /// <summary>
        /// Neither saved nor loaded, so it resets when a level is reloaded.
        /// </summary>
        private int m_activations;          // Keeps track of the number of activations.

        public string TheHelpImage
        {
            get
            {
                return m_helpImageName;
            }
            set
            {
                m_helpImageName = value;
            }
        }

        public int Activations
        {
            get
            {
                return m_activations;
            }
            set
            {
                m_activations = value;
            }
        }

        public override void save(XmlTextWriter writer)
        {
            XmlHelpWriter.write<string>(writer, "helpImageName", m_helpImageName);
            XmlHelpWriter.write<float>(writer, "x", m_x);
            XmlHelpWriter.write<float>(writer, "y", m_y);
        }

        /// <summary>
        /// Reads must follow the write order of x then y. helpImageName, which save writes first,
        /// is not read here.
        /// </summary>
        public override void load(XmlNodeList xmlNodeList)
        {
            m_x = XmlHelpReader.readFloat(xmlNodeList);
            m_y = XmlHelpReader.readFloat(xmlNodeList);
        }
    }
}
