/*
 * Gives game creatures a movement state machine and contact-based sensing. A creature owns an
 * ordered list of CreatureMovement objects and an index into it. updateMovement refreshes the
 * solid-contact flag, performs any switch the current movement asked for and then updates that
 * movement. checkForGround, called separately, probes the contact list for ground under the
 * creature and pushes it off spiky lines. save and load handle fields in the same order, and the
 * food reference is stored by name and resolved later in postLoad.
 */
namespace TheGame
{
    using AdvanceMath;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Physics2DDotNet;
    using PerfectGameEngine;
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// Base for creatures: it switches between CreatureMovement modes found by name and detects
    /// ground, solid contacts and spiky lines from the contact list m_collisions.
    /// </summary>
    public abstract class Creature : Entity
    {
        public enum Direction
        {
            LEFT,
            RIGHT
        }

        /// <summary>
        /// Also decides the sprite flip: LEFT draws unflipped and RIGHT flipped horizontally, as
        /// load and Falling set it.
        /// </summary>
        protected Direction m_direction;
        protected List<CreatureMovement> m_creatureMovements = new List<CreatureMovement>();
        /// <summary>
        /// Index into m_creatureMovements; it is 0 after resetData, so the first movement added
        /// becomes the starting one.
        /// </summary>
        protected int m_currentMovement;
        protected bool m_groundDown;
        /// <summary>
        /// Offset from the body position to the point where ground is probed, set through
        /// setGroundDownPoint.
        /// </summary>
        protected Vector2D m_groundDownPoint;
        protected bool m_collisionWithSolidThing;
        protected bool m_collisionUpFront;
        protected bool m_onSpikyGround;
        /// <summary>
        /// Last body found under the probe; it is reused as a fallback when the contact list is
        /// empty, so ground detection does not drop out the moment contacts clear.
        /// </summary>
        protected Body m_latestBody;
        protected float m_hunger;
        protected float m_size = 1f;
        protected float m_maxFlyingAngle;
        protected Fruit m_food;
        protected string m_savedFoodName;
        /// <summary>
        /// When true, spiky lines still set m_onSpikyGround but give no push and no ouch sound.
        /// </summary>
        protected bool m_immuneToSpikyGround;

        protected Creature()
        {
        }

        public override void save(XmlTextWriter writer)
        {
            XmlHelpWriter.write(writer, "direction", (int)m_direction);
            XmlHelpWriter.write(writer, "currentMovement", m_currentMovement);
            XmlHelpWriter.write(writer, "hunger", m_hunger);
            XmlHelpWriter.write(writer, "size", m_size);
            XmlHelpWriter.write(writer, "maxFlyingAngle", m_maxFlyingAngle);
            // Food is stored by name, with the literal "no food" when there is none; postLoad
            // turns the name back into a Fruit.
            if (m_food != null)
            {
                XmlHelpWriter.write(writer, "foodName", m_food.Name);
            }
            else
            {
                XmlHelpWriter.write(writer, "foodName", "no food");
            }
            base.save(writer);
        }



        public override void load(XmlNodeList xmlNodeList)
        {
            // Reads take no key, so their order must match the writes in save, ending with the
            // base class fields.
            m_direction = (Direction)XmlHelpReader.readInt(xmlNodeList);
            if (m_direction == Direction.LEFT)
            {
                m_renderable.TheSpriteEffects = SpriteEffects.None;
            }
            else
            {
                m_renderable.TheSpriteEffects = SpriteEffects.FlipHorizontally;
            }
            m_currentMovement = XmlHelpReader.readInt(xmlNodeList);
            m_hunger = XmlHelpReader.readFloat(xmlNodeList);
            m_size = XmlHelpReader.readFloat(xmlNodeList);
            m_maxFlyingAngle = XmlHelpReader.readFloat(xmlNodeList);
            m_savedFoodName = XmlHelpReader.readString(xmlNodeList);
            base.load(xmlNodeList);
        }

        public void updateMovement(float dt)
        {
            checkCollisionWithSolidThing();
            // The switch happens before update, so the new movement already runs this frame; a
            // request made during update waits for the next call.
            if (m_creatureMovements[m_currentMovement].ChangeToThisMovement != "")
            {
                setMovement(m_creatureMovements[m_currentMovement].ChangeToThisMovement);
            }
            m_creatureMovements[m_currentMovement].update(dt);
        }

        private void checkCollisionWithSolidThing()
        {
            m_collisionWithSolidThing = false;
            // Locked because m_collisions is used under this lock in checkForGround as well.
            lock (m_collisions)
            {
                foreach (CollisionEventArgs args in m_collisions)
                {
                    if (args != null)
                    {
                        // Any contact with another entity or a ground line counts; contacts with
                        // bodies tagged otherwise do not.
                        if (args.Other.Tag is Entity || args.Other.Tag is GroundLine)
                        {
                            m_collisionWithSolidThing = true;
                        }
                    }
                }
            }
        }

        public void checkForGround()
        {
            m_groundDown = false;
            m_onSpikyGround = false;
            lock (m_collisions)
            {
                foreach (CollisionEventArgs args in this.m_collisions)
                {
                    Body other = args.Other;
                    // Probes 30 points, 0 to 29 units along +Y from the probe point, against each
                    // touching body, so ground slightly past the probe still counts.
                    for (int i = 0; i < 30; i++)
                    {
                        this.groundDownSubCheck(other, i);
                    }
                }
                // Only the single unshifted probe is tested against the remembered body.
                if (m_collisions.Count == 0 && m_latestBody != null)
                {
                    groundDownSubCheck(m_latestBody, 0f);
                }
            }
        }

        private void groundDownSubCheck(Body body, float y)
        {
            IntersectionInfo info;
            // Builds the world-space probe point, then maps it into the other body's local space,
            // where the shape test works.
            Vector2D spot = body.Matrices.ToBody * new Vector2D(m_body.State.Position.Linear.X + m_groundDownPoint.X, m_body.State.Position.Linear.Y + m_groundDownPoint.Y + y);
            if (body.IsCollidable && body.Shape.CanGetIntersection)
            {
                if (body.Shape.TryGetIntersection(spot, out info))
                {
                    m_groundDown = true;
                    // Remembering the hit body is what feeds the fallback in checkForGround.
                    m_latestBody = body;
                    GroundLine line = m_latestBody.Tag as GroundLine;
                    if (line != null)
                    {
                        if (line.TheLineType == GroundLine.LineType.SPIKY)
                        {
                            m_onSpikyGround = true;
                            if (!m_immuneToSpikyGround)
                            {
                                // A fixed 60000 push, aimed 1.57 rad off the line's rotation with
                                // jitter from −0.2 up to 0.2 rad; a line at rotation 0 with no
                                // jitter gives an angle of −1.57. Each probe that hits applies it
                                // once, so one check can push up to 30 times.
                                Vector2D force = new Vector2D(60000f, 0f);
                                float jitter = ((float)Helper.random.NextDouble()) * 0.4f - 0.2f;
                                force.Angle = (line.Rotation - 1.57f) + jitter;
                                m_body.ApplyForce(force);
                                this.playOuchSound();
                            }
                        }
                    }
                }
            }
        }

        protected virtual void eat(Fruit fruit)
        {
        }

        public void addMovement(CreatureMovement creatureMovement)
        {
            m_creatureMovements.Add(creatureMovement);
        }

        /// <summary>
        /// Matches on ToString, which defaults to the full type name such as "TheGame.Fly". An
        /// unknown name leaves index equal to Count, which then indexes past the end of the list.
        /// </summary>
        public void setMovement(string name)
        {
            // Counts list positions up to the first movement whose ToString matches.
            int index = 0;
            foreach (CreatureMovement movement in m_creatureMovements)
            {
                if (movement.ToString() == name)
                {
                    break;
                }
                index++;
            }
            // Clearing the old request first keeps it from firing again when that movement becomes
            // current later.
            m_creatureMovements[m_currentMovement].ChangeToThisMovement = "";
            m_creatureMovements[m_currentMovement].leave();
            m_currentMovement = index;
            m_creatureMovements[m_currentMovement].enter();
        }

        public bool movementExists(string name)
        {
            bool found = false;
            foreach (CreatureMovement movement in m_creatureMovements)
            {
                if (movement.ToString() == name)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        public void setGroundDownPoint(Vector2D point)
        {
            m_groundDownPoint = point;
        }

        public bool GroundDown
        {
            get
            {
                return m_groundDown;
            }
            set
            {
                m_groundDown = value;
            }
        }

        public bool CollisionWithSolidThing
        {
            get
            {
                return m_collisionWithSolidThing;
            }
        }

        public Direction TheDirection
        {
            get
            {
                return m_direction;
            }
            set
            {
                m_direction = value;
            }
        }

        public string currentMovement()
        {
            return m_creatureMovements[m_currentMovement].ToString();
        }

        public float MaxFlyingAngle
        {
            get
            {
                return m_maxFlyingAngle;
            }
            set
            {
                m_maxFlyingAngle = value;
            }
        }

        public override void deleteMe()
        {
            base.deleteMe();
        }

        public bool CollisionUpFront
        {
            get
            {
                return this.m_collisionUpFront;
            }
        }

        public override void resetData()
        {
            base.resetData();
            m_direction = Direction.LEFT;
            // A new empty list, so movements must be added again through addMovement before
            // updateMovement is called.
            m_creatureMovements = new List<CreatureMovement>();
            m_currentMovement = 0;
            m_groundDown = false;
            m_collisionWithSolidThing = false;
            m_onSpikyGround = false;
            m_latestBody = null;
            m_hunger = 0f;
            m_size = 1f;
            m_maxFlyingAngle = 0f;
            m_food = null;
            m_savedFoodName = "";
            m_immuneToSpikyGround = false;
        }

        public virtual void playJumpSound()
        {
        }

        public virtual void playHitGroundSound()
        {
        }

        public virtual void playFlyAwaySound()
        {
        }

        public virtual void playEatSound()
        {
        }

        public virtual void playMateSound()
        {
        }

        public virtual void playOuchSound()
        {
        }

        public virtual void playCrashIntoWallSound()
        {
        }

        public override void postLoad()
        {
            // Any value other than the "no food" marker is looked up by name in the world and cast
            // to Fruit.
            if (m_savedFoodName != "no food")
            {
                m_food = (Fruit)World.Instance.getEntity(m_savedFoodName);
            }
        }
    }
}
