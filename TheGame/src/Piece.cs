/*
 * A physics entity that sticks to the tower. When one of its collisions is with a piece already on
 * the tower, it marks itself on the tower, records its angle, stops using gravity, tells the Tower
 * it grew, and sets the tower top to its own Y minus 300. From then on, control holds it at that
 * angle every frame. teleportToTower drops a loose piece from above the tower top with a falling
 * cue, which sticking cuts off. A separate fx value eases between 0 and 1, depending on whether
 * activateFx was called since the last control call.
 */
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using PerfectGameEngine;
using Physics2DDotNet;
using Physics2DDotNet.Shapes;
using Physics2DDotNet.Collections;
using AdvanceMath;
using AdvanceMath.Geometry2D;

namespace TheGame
{
    public class Piece : Entity
    {
        protected bool m_onTower = false;
        protected GameEntityFactory.PieceType m_pieceType;
        /// <summary>
        /// Cue started by teleportToTower, kept so that sticking can stop it at once.
        /// </summary>
        protected Cue m_currentCue;
        /// <summary>
        /// Effect level in 0..1. It rises 0.25 per second while activated and falls 1 per second
        /// otherwise, so a full ramp up takes 4 s and back down takes 1 s.
        /// </summary>
        protected float m_fx = 0;
        protected bool m_fxActivated = false;

        /// <summary>
        /// Angle captured when the piece sticks or loads. control forces the body back to it.
        /// </summary>
        protected float m_lockedRotation;
        protected float m_lockedX;
        protected float m_lockedY;
        protected float m_activationRadius = 500;


        public Piece(GameEntityFactory.PieceType pieceType) : base()
        {
            m_pieceType = pieceType;
        }

        protected void fxUp(float dt)
        {
            m_fx += dt * 0.25f;
            if (m_fx > 1)
            {
                m_fx = 1;
            }
        }

        protected void fxDown(float dt)
        {
            m_fx -= dt;
            if (m_fx < 0)
            {
                m_fx = 0;
            }
        }

        /// <summary>
        /// Lasts only until the next control call, which clears it. A caller wanting the effect
        /// must call this every frame before control.
        /// </summary>
        public void activateFx()
        {
            m_fxActivated = true;
        }

        /// <summary>
        /// Runs under the lock on m_collisions and skips null entries. Once the piece sticks,
        /// m_onTower is true, so later collisions in this pass or later passes no longer match.
        /// </summary>
        public override void collisionHandling()
        {
            lock (m_collisions)
            {
                foreach (CollisionEventArgs eArgs in m_collisions)
                {
                    if (eArgs == null)
                    {
                        continue;
                    }

                    Piece otherPiece = eArgs.Other.Tag as Piece;
                    if (otherPiece != null && otherPiece.OnTower && !m_onTower)
                    {
                        if (!m_onTower)
                        {
                            // Setting the property rather than the field also updates
                            // IgnoreWhenSearchingForClosest.
                            OnTower = true;
                            m_lockedRotation = m_body.State.Position.Angular;
                            m_lockedX = m_x;
                            m_lockedY = m_y;
                            m_body.IgnoresGravity = true;
                            Tower.Instance.pieceAdded();
                            // The new top point is what the next teleportToTower drops from. For
                            // example, a body at Y = 400 sets the top's Y to 100.
                            Tower.Instance.setTop(m_body.State.Position.Linear.X, m_body.State.Position.Linear.Y - 300);

                            if (m_currentCue != null)
                            {
                                m_currentCue.Stop(AudioStopOptions.Immediate);
                            }

                            m_soundBank.PlayCue("PieceBonk");
                            View.Instance.ShakeLevel = 20;
                            Logger.Instance.log("Piece " + m_pieceType + " stuck on tower!");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing for a piece already on the tower. Only the linear position is set: a top
        /// point of (200, -500) places the piece at (200, -1500).
        /// </summary>
        public void teleportToTower()
        {
            if (!m_onTower)
            {
                Vector2 topPoint = Tower.Instance.getTopPoint();
                m_body.State.Position.Linear.X = topPoint.X;
                m_body.State.Position.Linear.Y = topPoint.Y - 1000;

                m_currentCue = m_soundBank.GetCue("PieceFall");
                m_currentCue.Play();
            }
        }

        public override void control(float dt)
        {
            // Each frame on the tower, the body goes through Helper.clearAll and its angle is
            // reset, so it keeps the angle it stuck at.
            if (m_onTower)
            {
                Helper.clearAll(m_body);
                m_body.State.Position.Angular = m_lockedRotation;
            }

            if (m_fxActivated)
            {
                fxUp(dt);
            }
            else
            {
                fxDown(dt);
            }
            // Cleared after use, so fx keeps rising only while activateFx is called every frame.
            m_fxActivated = false;
        }

        public bool OnTower
        {
            get { return m_onTower; }
            set
            {
                m_onTower = value;
                // A piece on the tower is never lifted.
                IgnoreWhenSearchingForClosest = value;
            }
        }

        #region SaveAndLoad

        /// <summary>
        /// Writes type, then onTower, then the base fields. SaveManager reads the type itself to
        /// choose the factory call, and load then continues with onTower, so this order must match
        /// both readers.
        /// </summary>
        public override void save(System.Xml.XmlTextWriter writer)
        {
            XmlHelpWriter.write<int>(writer, "type", (int)m_pieceType);
            XmlHelpWriter.write<bool>(writer, "onTower", m_onTower);
            base.save(writer);
        }

        public override void load(XmlNodeList xmlNodeList)
        {
            // The locked rotation is not saved: a piece loaded as on-tower is held at the rotation
            // it was saved with.
            OnTower = XmlHelpReader.readBool(xmlNodeList);
            // The base fields, including the body's pose, are read after the flag, so the locked
            // angle below comes from the loaded body.
            base.load(xmlNodeList);
            m_lockedRotation = m_body.State.Position.Angular;
        }

        #endregion

        public float ActivationRadius
        {
            get
            {
                return m_activationRadius;
            }
            set
            {
                m_activationRadius = value;
            }
        }
    }
}
