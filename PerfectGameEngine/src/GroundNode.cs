/*
 * A ground point that GroundLines connect: it holds a position, reports changes through
 * ChangeEvent, and carries a list of GroundEffects. Every position setter and deleteMe raise
 * ChangeEvent, and connected lines use it to rebuild or delete themselves. update ages out and
 * advances the effects. While any remain, it also clears them if this point lies inside the shape
 * of a ground line that doesn't end here. All reads and writes of the effect list lock on the list
 * itself.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System;
using Physics2DDotNet.Shapes;
using Physics2DDotNet.Ignorers;
using Physics2DDotNet;
using System.Xml;
using System.Xml.Serialization;
using AdvanceMath;

namespace PerfectGameEngine
{
    public class GroundNode
    {
        private SpriteBatch m_spriteBatch;
        private ContentManager m_contentManager;
        private Texture2D m_texture;
        private bool m_deleteMe;
        private float m_x;
        private float m_y;
        private string m_name;
        
        private List<GroundEffect> m_groundEffects = new List<GroundEffect>();

        public void save(XmlWriter writer)
        {
            writer.WriteStartElement("GroundNode");
            XmlHelpWriter.write(writer, "x", m_x);
            XmlHelpWriter.write(writer, "y", m_y);
            XmlHelpWriter.write(writer, "name", m_name);
            writer.WriteEndElement();
        }
        

        public delegate void GroundNodeChangeEvent(object o, EventArgs args);
        public event GroundNodeChangeEvent ChangeEvent;

        public void update(float dt)
        {
            lock (m_groundEffects)
            {
                // The loop runs backwards so RemoveAt doesn't skip entries. removeAllGroundEffects
                // only zeroes lifetimes, so the actual removal happens here on the next update.
                for (int i = m_groundEffects.Count - 1; i >= 0; i--)
                {
                    if (m_groundEffects[i].LifeTime <= 0)
                    {
                        m_groundEffects.RemoveAt(i);
                    }
                }
                foreach (GroundEffect g in m_groundEffects)
                {
                    g.update(dt);
                }
                if (m_groundEffects.Count > 0)
                {
                    // The node's point is converted into each line body's local frame before the
                    // shape test.
                    Vector2D pointToCompare = new Vector2D(m_x, m_y);
                    foreach (GroundLine g in World.Instance.getGroundLines())
                    {
                        Body b = g.TheBody;
                        Vector2D localPoint = b.Matrices.ToBody * pointToCompare;
                        IntersectionInfo info;
                        if (b.IsCollidable && b.Shape.CanGetIntersection && b.Shape.TryGetIntersection(localPoint, out info)
                            && g.NextGroundNode != this && g.PreviousGroundNode != this)
                        {
                            // This node's list is emptied outright, while the two end nodes of the
                            // overlapping line only have their effects zeroed.
                            m_groundEffects.Clear();
                            g.NextGroundNode.removeAllGroundEffects();
                            g.PreviousGroundNode.removeAllGroundEffects();
                        }
                    }
                }
            }
        }

        public void addGroundEffect(GroundEffect groundEffect)
        {
            // Existing effects are zeroed first, so the new effect replaces them. The old ones are
            // zeroed even when the new one is then rejected.
            removeAllGroundEffects();
            bool foundOne = false;
            // The node looks for any GroundSafeZone in the "Plants" group within 250 units.
            // Example: a zone 200 units away means the effect is dropped, and the node is left
            // with no live effects.
            List<Entity> entities = World.Instance.getEnts("Plants").getEnts();
            GroundSafeZone groundSafeZone;
            foreach (Entity e in entities)
            {
                if (e is GroundSafeZone)
                {
                    groundSafeZone = e as GroundSafeZone;
                    if (Helper.withinDistance(new Vector2(m_x, m_y), new Vector2(groundSafeZone.X, groundSafeZone.Y), 250))
                    {
                        foundOne = true;
                        break;
                    }
                }
            }
            if (!foundOne)
            {
                lock (m_groundEffects)
                {
                    m_groundEffects.Add(groundEffect);
                }
            }
        }

        public void removeAllGroundEffects()
        {
            lock (m_groundEffects)
            {
                foreach (GroundEffect g in m_groundEffects)
                {
                    g.LifeTime = 0;
                }
            }
        }

        public void render(float dt)
        {
            Vector2 worldCoordinate = new Vector2(m_x, m_y);
            if (View.Instance.isOnScreen(worldCoordinate))
            {
                Vector2 screenCoordinate = View.Instance.worldToScreenCoordinate(worldCoordinate);
                // The sprite is centred on the node, at layer depth 0.21, just in front of ground
                // lines at 0.2.
                m_spriteBatch.Draw(m_texture,
                    new Rectangle((int)(screenCoordinate.X - m_texture.Width / 2), (int)(screenCoordinate.Y - m_texture.Height / 2),
                    m_texture.Width, m_texture.Height),
                    null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 0.21f);
            }
        }

        public float X
        {
            get { return m_x; }
            // Each setter raises its own Position event, so setting X and then Y rebuilds
            // connected lines twice. setPosition raises only one event.
            set { m_x = value; triggerChangeEvent(GroundNodeChangeEventArgs.KindOfChange.Position);  }
        }

        public float Y
        {
            get { return m_y; }
            set { m_y = value; triggerChangeEvent(GroundNodeChangeEventArgs.KindOfChange.Position); }
        }

        public void setPosition(float x, float y)
        {
            m_x = x;
            m_y = y;
            triggerChangeEvent(GroundNodeChangeEventArgs.KindOfChange.Position);
        }

        public void setGraphicsDevices(SpriteBatch spriteBatch, ContentManager contentManager)
        {
            m_spriteBatch = spriteBatch;
            m_contentManager = contentManager;
        }

        public void setGraphicsContent()
        {
            m_texture = m_contentManager.Load<Texture2D>("point");
		}
  
        public bool DeleteMe
        {
            get { return m_deleteMe; }
        }

        public void deleteMe()
        {
            m_deleteMe = true;
            // Connected lines delete themselves when they receive this event.
            triggerChangeEvent(GroundNodeChangeEventArgs.KindOfChange.Deleted);
        }

        public void triggerChangeEvent(GroundNodeChangeEventArgs.KindOfChange kindOfChange)
        {
            if (ChangeEvent != null)
                ChangeEvent(this, new GroundNodeChangeEventArgs(kindOfChange));
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
    }

    

}
