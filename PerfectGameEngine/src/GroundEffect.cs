/*
 * Base for effects that act on one ground node for a limited lifetime. Subclasses supply update.
 * LifeTime can be read and changed from outside.
 */
using System;
using Physics2DDotNet;
using Microsoft.Xna.Framework;

namespace PerfectGameEngine
{
    [Serializable]
    public abstract class GroundEffect
    {
        protected GroundNode m_groundNode;
        protected float m_lifeTime;

        public abstract void update(float dt);

        public GroundEffect(GroundNode groundNode, float lifeTime)
        {
            m_groundNode = groundNode;
            m_lifeTime = lifeTime;
        }

        public float LifeTime
        {
            get
            {
                return m_lifeTime;
            }
            set
            {
                m_lifeTime = value;
            }
        }
    }
}
