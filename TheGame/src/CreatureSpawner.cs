/*
 * Placed entity that records which kind of creature to spawn and where it sits. save writes the
 * kind as its enum number followed by the x and y position, and load reads the x and y values
 * back.
 */
namespace TheGame
{
    using PerfectGameEngine;
    using System.Xml;

    public class CreatureSpawner : Entity
    {
        /// <summary>
        /// Saved by integer value, so reordering these members changes what existing saves mean.
        /// </summary>
        public enum CreatureType
        {
            FILUR,
            BIRD,
            SNAIL,
            ELK
        }

        private CreatureType m_creatureType;

        public CreatureType TheCreatureType
        {
            get
            {
                return m_creatureType;
            }
            set
            {
                m_creatureType = value;
            }
        }

        public CreatureSpawner()
        {
        }

        public override void save(XmlTextWriter writer)
        {
            XmlHelpWriter.write(writer, "creatureType", (int)m_creatureType);
            XmlHelpWriter.write(writer, "x", m_x);
            XmlHelpWriter.write(writer, "y", m_y);
        }

        public override void load(XmlNodeList xmlNodeList)
        {
            m_x = XmlHelpReader.readFloat(xmlNodeList);
            m_y = XmlHelpReader.readFloat(xmlNodeList);
        }
    }
}
