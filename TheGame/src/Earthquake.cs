/*
 * Shakes a ground node by moving its position a small random amount on each update, while counting
 * down the effect's remaining lifetime.
 */
using PerfectGameEngine;
namespace TheGame
{
    public class Earthquake : GroundEffect
    {
        public Earthquake(GroundNode groundNode, float lifeTime)
            : base(groundNode, lifeTime)
        {
            
        }
        ~Earthquake()
        {
        }

        public override void update(float dt)
        {
            m_lifeTime -= dt;

            // Next(-5, 5) gives whole numbers from -5 to 4, which are scaled by dt, and the
            // offsets add up over frames; for example, -5 with dt 0.02 moves the node by -0.1.
            float deltaX = Helper.random.Next(-5, 5) * dt;
            float deltaY = Helper.random.Next(-5, 5) * dt;

            m_groundNode.X += deltaX;
            m_groundNode.Y += deltaY;
        }
    }
}
