/*
 * Marks a point in the world and, every frame it is controlled, queues a debug label at its screen
 * position. It saves and loads only its cached x and y, in that order, not the base entity fields.
 */
using System.Xml;
using Physics2DDotNet;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace PerfectGameEngine
{
    public class GroundSafeZone : Entity
    {
        /// <summary>
        /// Runs through Entity.update, which calls control only when the entity is not carried. The
        /// label is queued on the shared debug writer, so it is drawn at the next
        /// DebugTextWriter.render.
        /// </summary>
        public override void control(float dt)
        {
            Vector2 screenPos = View.Instance.worldToScreenCoordinate(new Vector2(m_x, m_y));
            DebugTextWriter.Instance.drawString("GroundSafeZone250pxRadius", screenPos);
        }

        public override void save(XmlTextWriter writer)
        {
            XmlHelpWriter.write<float>(writer, "x", m_x);
            XmlHelpWriter.write<float>(writer, "y", m_y);
        }

        /// <summary>
        /// Reads must follow the same order as save: x first, then y.
        /// </summary>
        public override void load(XmlNodeList xmlNodeList)
        {
            m_x = XmlHelpReader.readFloat(xmlNodeList);
            m_y = XmlHelpReader.readFloat(xmlNodeList);
        }
    }
}
