using System;
using AdvanceMath;
using Microsoft.Xna.Framework.Graphics;

namespace TheGame
{
    /// <summary>
    /// A bird's flight toward Bird.TargetX/TargetY with gravity off. Close to the target, or after
    /// five seconds in the air, it hands over to Falling, which lands the bird.
    /// </summary>
    public class BirdFlying : CreatureMovement
    {
        private float m_flySpeed = 300f;
        private float m_flyTime;

        public BirdFlying(Bird owner)
            : base(owner)
        {
        }

        public override void enter()
        {
            m_flyTime = 0;
            m_owner.TheBody.IgnoresGravity = true;
        }

        public override void leave()
        {
            m_owner.TheBody.IgnoresGravity = false;
        }

        public override void update(float dt)
        {
            Bird bird = m_owner as Bird;
            m_flyTime += dt;

            float dx = bird.TargetX - bird.TheBody.State.Position.Linear.X;
            float dy = bird.TargetY - bird.TheBody.State.Position.Linear.Y;
            float distance = (float)Math.Sqrt(dx * dx + dy * dy);

            if (dx < 0)
            {
                bird.TheDirection = Creature.Direction.LEFT;
                bird.TheRenderable.TheSpriteEffects = SpriteEffects.None;
            }
            else
            {
                bird.TheDirection = Creature.Direction.RIGHT;
                bird.TheRenderable.TheSpriteEffects = SpriteEffects.FlipHorizontally;
            }

            if (Math.Abs(dx) < 30f || m_flyTime > 5f)
            {
                m_changeToThisMovement = "TheGame.Falling";
            }

            if (distance > 1f)
            {
                // Steers the velocity toward flySpeed in the target's direction; the force is mass
                // times the missing velocity, times 5 so the turn takes about a fifth of a second.
                float xDelta = dx / distance * m_flySpeed - bird.TheBody.State.Velocity.Linear.X;
                float yDelta = dy / distance * m_flySpeed - bird.TheBody.State.Velocity.Linear.Y;
                bird.TheBody.ApplyForce(new Vector2D(bird.TheBody.Mass.Mass * xDelta * 5f, bird.TheBody.Mass.Mass * yDelta * 5f));
            }
        }
    }
}
