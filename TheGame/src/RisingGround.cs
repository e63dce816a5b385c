/*
 * A ground effect that moves one ground node by fixed per-second speeds. Each update it spawns a
 * falling-sand animation at the node, and that animation fades as the remaining lifetime runs out.
 */
using System;
using Microsoft.Xna.Framework;
using PerfectGameEngine;

namespace TheGame
{
    public class RisingGround : GroundEffect
    {
        // Vars
        private float m_xspeed;
        private float m_yspeed;

        public RisingGround(GroundNode groundNode, float lifeTime, float yspeed, float xspeed)
            : base(groundNode, lifeTime)
        {
            m_xspeed = xspeed;
            m_yspeed = yspeed;
        }

        public override void update(float dt)
        {
            m_lifeTime -= dt;
            m_groundNode.X -= m_xspeed * dt;
            // Positive speeds decrease X and Y.
            m_groundNode.Y -= m_yspeed * dt;

            AnimationObject effect = GameEntityFactory.Instance.createAnimationObject(
                GameEntityFactory.AnimationObjectType.FALLING_SAND, m_groundNode.X, m_groundNode.Y);

            // 6.283 is about 2 pi, so each sand sprite gets a random rotation over a full turn.
            effect.TheRenderable.Rotation = 6.283f * (float)PerfectGameEngine.Helper.random.NextDouble();
            if (m_xspeed == 0f)
            {
                // Alpha is the remaining lifetime times |speed| times 0.01, using the X speed
                // whenever it is nonzero. For example, 2 seconds at speed 50 gives 1.0, and half
                // that lifetime gives 0.5.
                effect.TheRenderable.TintColor = new Color(new Microsoft.Xna.Framework.Vector4(1f, 1f, 1f, m_lifeTime * Math.Abs(m_yspeed) * 0.01f));
            }
            else
            {
                effect.TheRenderable.TintColor = new Color(new Microsoft.Xna.Framework.Vector4(1f, 1f, 1f, m_lifeTime * Math.Abs(m_xspeed) * 0.01f));
            }

        }
    }
}
