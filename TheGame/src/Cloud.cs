using System.Xml;
using PerfectGameEngine;

namespace TheGame
{
    /// <summary>
    /// A sky cloud of one of four looks. It has no body and drifts sideways with the wind unless
    /// Moving is off.
    /// </summary>
    public class Cloud : Entity
    {
        private int m_type;
        private bool m_moving = true;

        public int CloudType
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public bool Moving
        {
            get { return m_moving; }
            set { m_moving = value; }
        }

        public override void control(float dt)
        {
            if (m_moving)
            {
                // At the wind's strongest, 1.5, a cloud moves 60 units per second.
                m_x += Wind.Instance.m_force.X * 40f * dt;
            }
        }

        /// <summary>
        /// The type goes first, because SaveManager reads it before creating the cloud.
        /// </summary>
        public override void save(XmlTextWriter writer)
        {
            XmlHelpWriter.write(writer, "type", m_type);
            XmlHelpWriter.write(writer, "x", m_x);
            XmlHelpWriter.write(writer, "y", m_y);
            XmlHelpWriter.write(writer, "moving", m_moving);
        }

        public override void load(XmlNodeList xmlNodeList)
        {
            m_x = XmlHelpReader.readFloat(xmlNodeList);
            m_y = XmlHelpReader.readFloat(xmlNodeList);
            m_moving = XmlHelpReader.readBool(xmlNodeList);
        }
    }
}
