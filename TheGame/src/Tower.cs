using System.Xml;
using Microsoft.Xna.Framework;
using PerfectGameEngine;

namespace TheGame
{
    /// <summary>
    /// The base of the tower: a piece that is on the tower from the start, so the pieces that touch
    /// it stick. Its top point rises with every piece that sticks; flooded players and teleported
    /// pieces go there. The last tower created is the Instance.
    /// </summary>
    public class Tower : Piece
    {
        private static Tower m_instance;
        private Vector2 m_top;

        public Tower()
            : base(GameEntityFactory.PieceType.HEAD)
        {
            m_onTower = true;
            m_instance = this;
        }

        public static Tower Instance
        {
            get { return m_instance; }
        }

        /// <summary>
        /// Nothing in the game counts the pieces; the piece that sticks moves the top with setTop.
        /// </summary>
        public void pieceAdded()
        {
        }

        public void setTop(float x, float y)
        {
            m_top = new Vector2(x, y);
        }

        public Vector2 getTopPoint()
        {
            return m_top;
        }

        /// <summary>
        /// The tower never moves, so its position and top point are all it keeps. SaveManager
        /// reads nothing before load.
        /// </summary>
        public override void save(XmlTextWriter writer)
        {
            XmlHelpWriter.write(writer, "x", m_body.State.Position.Linear.X);
            XmlHelpWriter.write(writer, "y", m_body.State.Position.Linear.Y);
            XmlHelpWriter.write(writer, "topX", m_top.X);
            XmlHelpWriter.write(writer, "topY", m_top.Y);
        }

        public override void load(XmlNodeList xmlNodeList)
        {
            float x = XmlHelpReader.readFloat(xmlNodeList);
            float y = XmlHelpReader.readFloat(xmlNodeList);
            setPosition(x, y);
            m_top.X = XmlHelpReader.readFloat(xmlNodeList);
            m_top.Y = XmlHelpReader.readFloat(xmlNodeList);
        }
    }
}
