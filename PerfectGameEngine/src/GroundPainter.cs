/*
 * Drives ground editing around a single selected node. createGroundNode extends a chain: with no
 * selection it makes a lone node, and otherwise it makes a new node joined to the selected one by
 * a line and selects the new node. linkGroundNodes joins the selection to an existing node in the
 * same way. The selection is drawn as a red marker. setGraphicsDevices and then setGraphicsContent
 * must be called before drawSelection, which needs the loaded sprite.
 */
using System.Linq;
using Physics2DDotNet;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace PerfectGameEngine
{
    public class GroundPainter
    {
        #region private variables
        private static GroundPainter m_instance;
        /// <summary>
        /// The current end of the chain being drawn. null means the next created node starts a new
        /// chain.
        /// </summary>
        private GroundNode m_selectedGroundNode;
        private SpriteBatch m_spriteBatch;
        private ContentManager m_contentManager;
        private Texture2D m_selectionSprite;
        #endregion

        #region constructors and class functions
        // singleton
        private GroundPainter()
        { }

        public static GroundPainter Instance
        {
            // singleton accessor
            get
            {
                if (m_instance == null)
                {
                    m_instance = new GroundPainter();
                }

                return m_instance;
            }
        }
        #endregion

        #region public void functions
        public void setGraphicsDevices(SpriteBatch spriteBatch, ContentManager contentManager)
        {
            m_spriteBatch = spriteBatch;
            m_contentManager = contentManager;
        }

        public void setGraphicsContent()
        {
            // Loads the "Selection" texture through the stored ContentManager, so
            // setGraphicsDevices must come first.
            m_selectionSprite = m_contentManager.Load<Texture2D>("Selection");
        }

        /// <summary>
        /// World position is converted to screen space, and the marker is offset by half the
        /// sprite's own size but drawn into a fixed 32x32 rectangle at layer 0.999.
        /// </summary>
        public void drawSelection()
        {
            if (m_selectedGroundNode != null)
            {
                Vector2 position = new Vector2(m_selectedGroundNode.X, m_selectedGroundNode.Y);
                Vector2 screenPos = View.Instance.worldToScreenCoordinate(position);

                m_spriteBatch.Draw(m_selectionSprite,
                    new Rectangle((int)screenPos.X - m_selectionSprite.Width / 2, (int)screenPos.Y - m_selectionSprite.Height / 2, 32, 32), null, Color.Red, 0, new Vector2(0, 0), SpriteEffects.None, 0.999f);
            }
        }

        /// <summary>
        /// Placing three points in a row with no selection gives nodes A, B and C and lines A-B and
        /// B-C, and C is left selected. Only the old end node is told it has a new next node.
        /// </summary>
        public void createGroundNode(float x, float y, GroundLine.LineType lineType)
        {
            if (m_selectedGroundNode == null)
            {
                m_selectedGroundNode = GroundFactory.Instance.createGroundNode(x, y);
            }
            else
            {
                // From previous "end" node
                m_selectedGroundNode.triggerChangeEvent(GroundNodeChangeEventArgs.KindOfChange.NewNextNode);

                GroundNode groundNode1 = m_selectedGroundNode;
                GroundNode groundNode2 = GroundFactory.Instance.createGroundNode(x, y);
                GroundFactory.Instance.createGroundLine(groundNode1, groundNode2, lineType);

                m_selectedGroundNode = groundNode2;
            }
        }

        /// <summary>
        /// Both ends are told about the new link before the line is created, and the target node
        /// then becomes the selection. With no selection, or with the target already selected,
        /// nothing happens.
        /// </summary>
        public void linkGroundNodes(GroundNode nextGroundNode, GroundLine.LineType lineType)
        {
            // prevent null from trying and linking the same node again
            if (m_selectedGroundNode != null && m_selectedGroundNode != nextGroundNode)
            {
                m_selectedGroundNode.triggerChangeEvent(GroundNodeChangeEventArgs.KindOfChange.NewNextNode);
                nextGroundNode.triggerChangeEvent(GroundNodeChangeEventArgs.KindOfChange.NewPreviousNode);

                GroundFactory.Instance.createGroundLine(m_selectedGroundNode, nextGroundNode, lineType);

                m_selectedGroundNode = nextGroundNode;
            }
        }

        public void selectGroundNode(GroundNode groundNode)
        {
            m_selectedGroundNode = groundNode;
        }

        public void deselectGroundNode()
        {
            m_selectedGroundNode = null;
        }

        /// <summary>
        /// Does nothing when nothing is selected.
        /// </summary>
        public void moveSelectedGroundNode(float x, float y)
        {
            if (m_selectedGroundNode != null)
            {
                m_selectedGroundNode.setPosition(x, y);
            }
        }

        /// <summary>
        /// The selection is cleared even when it was already null, so later operations start a new
        /// chain.
        /// </summary>
        public void deleteSelectedGroundNode()
        {
            if (m_selectedGroundNode != null)
            {
                m_selectedGroundNode.deleteMe();
            }

            m_selectedGroundNode = null;
        }

        public GroundNode SelectedGroundNode
        {
            get
            {
                return m_selectedGroundNode;
            }
        }
        #endregion
    }
}
