using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Physics2DDotNet;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace PerfectGameEngine
{
    /// <summary>
    /// Entity is a template for an entity in the game world.
    /// </summary>
    public abstract class Entity
    {
        #region protected variables
        //the physics engine is owned by the gameWorld
        protected PhysicsEngine m_physicsEngine;
        protected Body m_body;
        protected BasicRenderable m_renderable;
        protected SoundBank m_soundBank;

        protected string m_name;
        protected bool m_deleteMe;
        protected bool m_carried;
        /// <summary>
        /// Collisions reported by the physics engine, gathered until the next update.
        /// </summary>
        protected List<Physics2DDotNet.CollisionEventArgs> m_collisions = new List<Physics2DDotNet.CollisionEventArgs>();
        protected float m_x;
        protected float m_y;
        protected float m_rotation;
        protected bool m_liftable;
        protected bool m_ignoreWhenSearchingForClosest = false;
        #endregion

        /// <summary>
        /// Saving the state of this entity.
        /// </summary>
        /// <param name="writer">The XmlTextWriter that is used for writing to file</param>
        public virtual void save(XmlTextWriter writer)
        {
            // The order written here must match the read order in load, since the reader takes
            // nodes by position.
            XmlHelpWriter.write<string>(writer, "name", m_name);

            XmlHelpWriter.write<float>(writer, "xPosition", m_body.State.Position.Linear.X);
            XmlHelpWriter.write<float>(writer, "yPosition", m_body.State.Position.Linear.Y);
            XmlHelpWriter.write<float>(writer, "xVelocity", m_body.State.Velocity.Linear.X);
            XmlHelpWriter.write<float>(writer, "yVelocity", m_body.State.Velocity.Linear.Y);
            XmlHelpWriter.write<float>(writer, "rotation", m_body.State.Position.Angular);
            XmlHelpWriter.write<float>(writer, "rotationVelocity", m_body.State.Velocity.Angular);
            
            XmlHelpWriter.write<bool>(writer, "carried", m_carried);
            XmlHelpWriter.write<bool>(writer, "deleteMe", m_deleteMe);
        }

        /// <summary>
        /// Load the state of this entity.
        /// </summary>
        /// <param name="xmlNodeList">The XmlNodeList that is used for reading from file</param>
        public virtual void load(XmlNodeList xmlNodeList)
        {
            // Reads nodes in the same order save wrote them; an override must keep base fields
            // first if it calls base.
            m_name = XmlHelpReader.readString(xmlNodeList);

            m_body.State.Position.Linear.X = XmlHelpReader.readFloat(xmlNodeList);
            m_body.State.Position.Linear.Y = XmlHelpReader.readFloat(xmlNodeList);
            m_body.State.Velocity.Linear.X = XmlHelpReader.readFloat(xmlNodeList);
            m_body.State.Velocity.Linear.Y = XmlHelpReader.readFloat(xmlNodeList);
            m_body.State.Position.Angular = XmlHelpReader.readFloat(xmlNodeList);
            m_body.State.Velocity.Angular = XmlHelpReader.readFloat(xmlNodeList);
            
            m_carried = XmlHelpReader.readBool(xmlNodeList);
            m_deleteMe = XmlHelpReader.readBool(xmlNodeList);
        }

        /// <summary>
        /// Post load is called by world after all entities are loaded.
        /// Use this method to set up entity references that requires that all other entities and the physics engine are setup.
        /// </summary>
        public virtual void postLoad()
        { }

        /// <summary>
        /// The pools use this method to set all references to null.
        /// </summary>
        public virtual void resetData()
        {
            // Leaves the entity as a fresh object, with no body, engine or renderable, ready to be
            // set up again.
            m_x = 0.0f;
            m_y = 0.0f;
            m_rotation = 0.0f;
            m_name = "";
            m_deleteMe = false;
            m_carried = false;
            m_liftable = false;
            m_ignoreWhenSearchingForClosest = false;
            m_physicsEngine = null;
            // A new list rather than Clear, so a list still held by an earlier event handler is
            // not shared.
            m_collisions = new List<Physics2DDotNet.CollisionEventArgs>();
            m_renderable = null;
            m_body = null;
            m_soundBank = null;
        }
        
        /// <summary>
        /// Renders the entity, use this method to render renderables.
        /// </summary>
        public void render(float dt)
        {
            // Copies the body's position into the cached X, Y and Rotation just before drawing.
            refreshPositionVariables();

            if (m_renderable != null)
            {
                m_renderable.render(dt);
            }
        }

        private void refreshPositionVariables()
        {
            if (m_body != null)
            {
                m_x = m_body.State.Position.Linear.X;
                m_y = m_body.State.Position.Linear.Y;
                m_rotation = m_body.State.Position.Angular;
            }
        }

        /// <summary>
        /// Update of the entity, use this method for AI.
        /// </summary>
        public void update(float dt)
        {
            if (m_body != null)
            {
                // Every entity with a body is held to 700 units per second on each axis.
                Helper.clampSpeed(m_body, 700);
            }

            // While carried, neither AI nor collision handling runs, and collisions are kept until
            // it is put down.
            if (!m_carried)
            {
                control(dt);

                // Handled and cleared under the lock that bodyCollided takes, so no collision
                // reported in between is cleared unhandled.
                lock (m_collisions)
                {
                    if (m_collisions.Count > 0)
                    {
                        collisionHandling();
                    }
                    // Collisions are dropped after one update whether or not they were handled.
                    m_collisions.Clear();
                }
            }
        }

        /// <summary>
        /// Use this method for collision handling of entity, everything that should react to collisions, should implement this method.
        /// </summary>
        public virtual void collisionHandling()
        { }

        /// <summary>
        /// AI implementation in this method.
        /// </summary>
        public virtual void control(float dt)
        { }

        /// <summary>
        /// Used for reporting collisions.
        /// </summary>
        public void bodyCollided(object sender, CollisionEventArgs e)
        {
            // Collision events may come from another thread, so additions are locked.
            lock (m_collisions)
            {
                m_collisions.Add(e);
            }
        }
        
        /// <summary>
        /// To setup the physics to this entity.
        /// </summary>
        public void setPhysics(PhysicsEngine physicsEngine, Body body)
        {
            m_physicsEngine = physicsEngine;
            m_body = body;
        }

        /// <summary>
        /// To setup the renderables to this entity.
        /// </summary>
        public void setRenderable(BasicRenderable renderable)
        {
            m_renderable = renderable;
        }

        /// <summary>
        /// To setup the sound bank for sounds for this entity.
        /// </summary>
        public void setSoundBank(SoundBank soundBank)
        {
            m_soundBank = soundBank;
        }

        #region access methods
        /// <summary>
        /// Get the body for this entity.
        /// </summary>
        public Body TheBody
        {
            get
            {
                return m_body;
            }
        }

        /// <summary>
        /// Get the renderable for this entity.
        /// </summary>
        public BasicRenderable TheRenderable
        {
            get
            {
                return m_renderable;
            }
        }

        /// <summary>
        /// Is the entity going to be removed?
        /// </summary>
        public bool DeleteMe
        {
            get
            {
                return m_deleteMe;
            }
        }

        /// <summary>
        /// Use this function for removing the entity from the world and deleting all internal resources and references.
        /// </summary>
        public virtual void deleteMe()
        {
            // Removed from the world first, then flagged, and its body is expired so the physics
            // engine drops it.
            World.Instance.removeEntity(this);

            m_deleteMe = true;
            if (m_body != null)
            {
                m_body.Lifetime.IsExpired = true;
            }
        }

        /// <summary>
        /// Get or set carried.
        /// </summary>
        public bool Carried
        {
            get
            {
                return m_carried;
            }

            set
            {
                m_carried = value;
            }
        }

        /// <summary>
        /// Get or set the name of the entity.
        /// </summary>
        public string Name
        {
            get
            {
                return m_name;
            }

            set
            {
                m_name = value;
            }
        }

        /// <summary>
        /// Get the cached X position.
        /// </summary>
        public float X
        {
            get
            {
                return m_x;
            }
        }

        /// <summary>
        /// Get the cached Y position.
        /// </summary>
        public float Y
        {
            get
            {
                return m_y;
            }
        }

        /// <summary>
        /// Get the cached rotation.
        /// </summary>
        public float Rotation
        {
            get
            {
                return m_rotation;
            }
        }

        /// <summary>
        /// Set the entity position.
        /// </summary>
        public void setPosition(float x, float y)
        {
            // Sets the cached values too, so X and Y are right before the next render.
            m_x = x;
            m_y = y;

            if (m_body != null)
            {
                m_body.State.Position.Linear.X = x;
                m_body.State.Position.Linear.Y = y;
            }
        }

        /// <summary>
        /// Get or set if the entity is liftable.
        /// </summary>
        public bool Liftabe
        {
            get
            {
                return m_liftable;
            }

            set
            {
                m_liftable = value;
            }
        }
        /// <summary>
        /// Get or set if the Entity should be ignored when searching for closest.
        /// </summary>
        public bool IgnoreWhenSearchingForClosest
        {
            get { return m_ignoreWhenSearchingForClosest; }
            set { m_ignoreWhenSearchingForClosest = value; }
        }
        #endregion
    }
}
