/*
 * A ground segment stretched between two GroundNodes, drawn as a texture strip and simulated as an
 * immovable physics polygon. setPhysics must create the body before setGroundNodes, because
 * setGroundNodes subscribes to both nodes and at once rebuilds the body's shape from their
 * positions. A node move rebuilds the shape, while a node deletion or a relink that breaks this
 * pair deletes the line and expires its body. The line raises its own ChangeEvent on each rebuild
 * and on deletion.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Physics2DDotNet.Ignorers;
using Physics2DDotNet.Shapes;
using Physics2DDotNet;
using Microsoft.Xna.Framework.Content;
using System.Xml;

namespace PerfectGameEngine
{    
    public class GroundLine
    {
        private SpriteBatch m_spriteBatch;
        private ContentManager m_contentManager;
        private Texture2D m_texture;
        private PhysicsEngine m_physicsEngine;
        private Body m_body;
        private GroundNode m_previousGroundNode;
        private GroundNode m_nextGroundNode;
        private bool m_deleteMe;
        private double m_x1;
        private double m_y1;
        private double m_x2;
        private double m_y2;
        private double m_length;
        private float m_rotation;
        private string m_name;
        private LineType m_lineType;
        private Vector2 m_originPoint;

        public void save(XmlTextWriter writer)
        {
            writer.WriteStartElement("GroundLine");
            // Both nodes must already be set, since their names are read here.
            XmlHelpWriter.write(writer, "previousGroundNode", m_previousGroundNode.Name);
            XmlHelpWriter.write(writer, "nextGroundNode", m_nextGroundNode.Name);
            XmlHelpWriter.write(writer, "name", m_name);
            // The line type is stored as its integer value, 0 for NORMAL and 1 for SPIKY.
            XmlHelpWriter.write(writer, "lineType", (int)m_lineType);

            writer.WriteEndElement();
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public delegate void GroundLineChangeEvent(object o, GroundLineChangeEventArgs args);
        public event GroundLineChangeEvent ChangeEvent;

        public void onGroundNodeChangeEvent(object o, EventArgs args)
        {
            GroundNodeChangeEventArgs nodeChange = (args as GroundNodeChangeEventArgs);
            if (nodeChange != null)
            {
                // A move only rebuilds when the sender is one of this line's own two nodes.
                if (nodeChange.TheKindOfChange == GroundNodeChangeEventArgs.KindOfChange.Position && (o == m_previousGroundNode || o == m_nextGroundNode))
                {
                    updateBodyPosition();
                }
                else if (nodeChange.TheKindOfChange == GroundNodeChangeEventArgs.KindOfChange.Deleted)
                {
                    // A deletion removes the line whichever subscribed node sends it.
                    deleteMe();
                }
                else if (nodeChange.TheKindOfChange == GroundNodeChangeEventArgs.KindOfChange.NewNextNode && o == m_previousGroundNode)
                {
                        // The previous node gained a different next node, so this segment no
                        // longer joins a linked pair.
                        deleteMe();
                }
                else if (nodeChange.TheKindOfChange == GroundNodeChangeEventArgs.KindOfChange.NewPreviousNode && o == m_nextGroundNode)
                {
                        deleteMe();
                }
            }
        }

        public void update(float dt)
        {
        }

        public enum LineType
        {
            NORMAL = 0,
            SPIKY = 1
        } 


        public void render(float dt)
        {
            Vector2 worldCoordinate = new Vector2((float)m_x1, (float)m_y1);
            // Visibility is tested only at the first endpoint, which is also where the strip is
            // anchored.
            if (View.Instance.isOnScreen(worldCoordinate))
            {
                Vector2 screenCoordinate = View.Instance.worldToScreenCoordinate(worldCoordinate);

                // The strip is 3 pixels longer than the segment and 30 tall. The source rectangle
                // takes that same width from the texture's left edge, so the texture is cropped
                // rather than stretched. Example: length 100 draws a 103-pixel strip.
                int destLength = (int)m_length + 3;
                // The strip is rotated by the segment angle about m_originPoint, at layer depth
                // 0.2, just behind nodes at 0.21.
                m_spriteBatch.Draw(m_texture, new Rectangle((int)screenCoordinate.X, (int)screenCoordinate.Y, destLength, 30), 
                    new Rectangle(0, 0, destLength, 30), Color.White, m_rotation, m_originPoint, SpriteEffects.None, 0.2f);
            }
        }

        public void setPhysics(PhysicsEngine physicsEngine)
        {
            m_physicsEngine = physicsEngine;

            // The 1x1 rectangle is replaced in updateBodyPosition once the nodes are known.
            // Infinite mass and inertia keep the body from being moved by collisions.
            PolygonShape shape = new PolygonShape(VertexHelper.CreateRectangle(1, 1), 1.0f);
            MassInfo massInfo = new MassInfo(float.PositiveInfinity, float.PositiveInfinity);

            m_body = new Body(new PhysicsState(), shape, massInfo, new Coefficients(0, 10000), new Lifespan());
            m_body.IgnoresGravity = true;
            // Tag lets code holding only the body get back to this line.
            m_body.Tag = this;
            // This body doesn't collide with other ground bodies but still collides with entities.
            m_body.CollisionIgnorer = CollisionGroups.s_ground_groundIgnorer;
            
            m_physicsEngine.AddBody(m_body);
        }

        public void setGraphicsDevices(SpriteBatch spriteBatch, ContentManager contentManager)
        {
            m_spriteBatch = spriteBatch;
            m_contentManager = contentManager;
        }

        public void setGraphicsContent()
        {
            // setGraphicsDevices must run first. Only NORMAL and SPIKY load a texture.
            if (m_lineType == GroundLine.LineType.NORMAL)
            {
                m_texture = m_contentManager.Load<Texture2D>("Ground");
                // The origin is the rotation pivot in texture pixels, so the drawn strip sits
                // offset from the segment by this amount.
                m_originPoint = new Vector2(3, 10);
            }
            else if (m_lineType == GroundLine.LineType.SPIKY)
            {
                m_texture = m_contentManager.Load<Texture2D>("SpikyGround");
                m_originPoint = new Vector2(3, 16);
            }
        }
        
        public void setGroundNodes(GroundNode groundNode1, GroundNode groundNode2)
        {
            // Unsubscribing from the old nodes first means nodes this line no longer spans can't
            // move or delete it.
            if (m_previousGroundNode != null)
            {
                m_previousGroundNode.ChangeEvent -= onGroundNodeChangeEvent;
            }
            if (m_nextGroundNode != null)
            {
                m_nextGroundNode.ChangeEvent -= onGroundNodeChangeEvent;
            }

            m_previousGroundNode = groundNode1;
            m_nextGroundNode = groundNode2;

            m_previousGroundNode.ChangeEvent += onGroundNodeChangeEvent;
            m_nextGroundNode.ChangeEvent += onGroundNodeChangeEvent;
            // m_body must already exist, so setPhysics has to be called before this.
            updateBodyPosition();
		}

        private void updateBodyPosition()
        {
            calculateSpritePosition();

            // Vertices are body-local, with the previous node at the origin. The first two trace
            // the segment, and the last two shift it 20 units along rotation+1.57, about a quarter
            // turn, making a band on one side. Example: dx 100, dy 0, rotation 0 gives roughly
            // (0,0), (100,0), (100,20), (0,20).
            float dx = m_nextGroundNode.X - m_previousGroundNode.X;
            float dy = m_nextGroundNode.Y - m_previousGroundNode.Y;
            float thickness = 20;

            AdvanceMath.Vector2D[] vertices = new AdvanceMath.Vector2D[]{
                new AdvanceMath.Vector2D(0,0),
                new AdvanceMath.Vector2D(dx, dy),
                new AdvanceMath.Vector2D(dx+(float) Math.Cos(m_rotation+1.57)*thickness, dy+(float)Math.Sin(m_rotation+1.57)*thickness),
                new AdvanceMath.Vector2D(0+(float)Math.Cos(m_rotation+1.57)*thickness, 0+(float)Math.Sin(m_rotation+1.57)*thickness)
            };

            m_body.Shape = new PolygonShape(vertices, 10);
            // The body is placed at the previous node, matching the local origin used for the
            // vertices.
            m_body.State.Position.Linear.X = m_previousGroundNode.X;
            m_body.State.Position.Linear.Y = m_previousGroundNode.Y;
            // Listeners hear about every rebuild, including the first one made by setGroundNodes.
            if (ChangeEvent != null)
                ChangeEvent(this, new GroundLineChangeEventArgs(GroundLineChangeEventArgs.KindOfChange.Position));
		}

        private void calculateSpritePosition()
        {
            m_x1 = m_previousGroundNode.X;
            m_y1 = m_previousGroundNode.Y;
            
            m_x2 = m_nextGroundNode.X;
            m_y2 = m_nextGroundNode.Y;

            // Rotation is in radians from the previous node to the next, and length is the
            // Euclidean distance between them.
            m_rotation = (float)Math.Atan2(m_y2 - m_y1, m_x2 - m_x1);

            m_length = Math.Pow(Math.Pow(m_x1-m_x2, 2) + Math.Pow(m_y1-m_y2, 2), 0.5);
            // A segment of 400 units or more zeroes the lifetime of every ground effect on both of
            // its end nodes. This runs on every rebuild.
            if (m_length >= 400)
            {
                
                m_previousGroundNode.removeAllGroundEffects();
                m_nextGroundNode.removeAllGroundEffects();
            }

        }

        private void split()
        {
            deleteMe();
            
        }

        public bool DeleteMe
        {
            get { return m_deleteMe; }
        }

        /// <summary>
        /// The body's lifetime is expired so the physics engine drops it, the line stops listening
        /// to its nodes, and listeners hear about the removal.
        /// </summary>
        public void deleteMe()
        {
            m_deleteMe = true;
            m_body.Lifetime.IsExpired = true;
            m_previousGroundNode.ChangeEvent -= onGroundNodeChangeEvent;
            m_nextGroundNode.ChangeEvent -= onGroundNodeChangeEvent;
            if (ChangeEvent != null)
                ChangeEvent(this, new GroundLineChangeEventArgs(GroundLineChangeEventArgs.KindOfChange.Deleted));
        }

        public GroundNode PreviousGroundNode
        {
            get { return m_previousGroundNode; }
        }

        public GroundNode NextGroundNode
        {
            get { return m_nextGroundNode; }
        }

        public float Rotation
        {
            get { return m_rotation; }
        }

        public double Length
        {
            get { return m_length; }
        }

        public LineType TheLineType
        {
            get { return m_lineType; }
            set { m_lineType = value; }
        }

        public Body TheBody
        {
            get { return m_body; }
        }
    }
}
