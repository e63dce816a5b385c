/*
 * Builds ground nodes and ground lines, hands them their graphics devices and physics engine, and
 * registers each one with World. setGraphicsDevices and setPhysicsEngine must be called first, or
 * null devices and engines are passed on to the new objects.
 */
using Physics2DDotNet;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace PerfectGameEngine
{
    public class GroundFactory
    {
        #region private variables
        private static GroundFactory m_instance;
        private SpriteBatch m_spriteBatch;
        private ContentManager m_contentManager;
        private PhysicsEngine m_physicsEngine;
        #endregion

        #region constructors and class functions
        // singleton
        private GroundFactory()
        { }

        public static GroundFactory Instance
        {
            // singleton accessor
            get
            {
                if (m_instance == null)
                {
                    m_instance = new GroundFactory();
                }

                return m_instance;
            }
        }
        #endregion

        #region public functions
        public void setGraphicsDevices(SpriteBatch spriteBatch, ContentManager contentManager)
        {
            m_spriteBatch = spriteBatch;
            m_contentManager = contentManager;
        }

        public void setPhysicsEngine(PhysicsEngine physicsEngine)
        {
            m_physicsEngine = physicsEngine;
        }

        /// <summary>
        /// The node gets its position before its graphics are set up, and it is added to World
        /// before being returned.
        /// </summary>
        public GroundNode createGroundNode(float x, float y)
        {
            GroundNode groundNode = new GroundNode();
            groundNode.setPosition(x, y);
            groundNode.setGraphicsDevices(m_spriteBatch, m_contentManager);
            groundNode.setGraphicsContent();

            World.Instance.addGroundNode(groundNode);
            return groundNode;
        }

        /// <summary>
        /// The physics engine is set and graphics content is loaded before setGroundNodes attaches
        /// the two end nodes. The line is registered with World only after it is fully set up.
        /// </summary>
        public GroundLine createGroundLine(GroundNode groundNode1, GroundNode groundNode2, GroundLine.LineType lineType)
        {
            GroundLine groundLine = new GroundLine();
            groundLine.TheLineType = lineType;
            groundLine.setPhysics(m_physicsEngine);
            groundLine.setGraphicsDevices(m_spriteBatch, m_contentManager);
            groundLine.setGraphicsContent();

            groundLine.setGroundNodes(groundNode1, groundNode2);
            World.Instance.addGroundLine(groundLine);
            return groundLine;
        }
        #endregion
    }
}
