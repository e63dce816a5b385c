/*
 * Fly is the flying movement mode of a Creature, and the owner switches between movements by name
 * through setMovement. enter() sets the speed and a starting angle that faces the creature's
 * direction. update() then steers m_flyingAngle in response to the up, down and stop inputs, keeps
 * it inside per-direction limits, and pushes the body with a force toward the target horizontal
 * speed along that angle. left() and right() mirror the angle to turn the fly around. Hitting
 * something solid switches the owner to "TheGame.Thrown", and jump switches it to
 * "TheGame.Falling".
 */
using AdvanceMath;
using PerfectGameEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheGame
{
    public class Fly : CreatureMovement
    {
        public enum FlyState { FLY_UP, FLY_DOWN, FLY_STRAIGHT };
        
        /// <summary>
        /// This is set by up(), down() and stop(), and read by update() to decide which way to turn
        /// the angle.
        /// </summary>
        private FlyState m_flyState;
        /// <summary>
        /// The heading is in radians. When facing left it sits near pi, and when facing right it
        /// sits near 0 or 2 pi.
        /// </summary>
        private float m_flyingAngle;
        private float m_flySpeed;
        private float m_flyTime;

        /// <summary>
        /// left() and right() set this to m_changeDirectionTime (0.2 s), and update() counts it
        /// down.
        /// </summary>
        private float m_changeDirectionWhileFlyingCooldownTimer;
        private float m_changeDirectionTime = 0.2f;

        public Fly(Creature owner)
            : base(owner)
        { }

        // Funs
        public override void enter()
        {
            m_flyState = FlyState.FLY_STRAIGHT;
            m_flySpeed = 4000f;
            m_flyTime = 0;

            if (m_owner.TheDirection == Creature.Direction.LEFT)
            {
                // Facing left, the heading starts at pi plus the owner's maximum angle. For a 30
                // degree maximum, that is 210 degrees.
                m_flyingAngle = MathHelper.Pi + MathHelper.ToRadians(m_owner.MaxFlyingAngle);
            }
            else
            {
                // Facing right, the heading is the negative of the maximum angle, so 30 degrees
                // gives −30 degrees.
                m_flyingAngle = -MathHelper.ToRadians(m_owner.MaxFlyingAngle);
            }

            m_owner.playFlyAwaySound();
        }

        public override void leave()
        {

        }

        public override void update(float dt)
        {
            m_flyTime += dt;

            if (m_changeDirectionWhileFlyingCooldownTimer > 0f)
            {
                m_changeDirectionWhileFlyingCooldownTimer -= dt;
            }

            if (m_owner.CollisionWithSolidThing)
            {
                m_owner.playCrashIntoWallSound();
                View.Instance.ShakeLevel = 5f;
                // The switch to Thrown happens mid-update, but the rest of this update still runs
                // and applies one more flying force.
                m_owner.setMovement("TheGame.Thrown");
            }

            // The allowed tilt decays by 4 degrees per second and has a floor of 15. For example,
            // a maximum of 45 reaches the floor after 7.5 seconds.
            m_owner.MaxFlyingAngle -= 4f * dt;

            if (m_owner.MaxFlyingAngle < 15f)
            {
                m_owner.MaxFlyingAngle = 15f;
            }

            float targetXSpeed = 0f;
            if (m_owner.TheDirection == Creature.Direction.LEFT)
            {
                targetXSpeed = -m_flySpeed;
            }
            else
            {
                targetXSpeed = m_flySpeed;
            }

            // add some flying resistance
            m_owner.TheBody.State.Velocity.Linear.X *= 0.9f * dt * 61f;
            // This multiplies the velocity by 0.9·dt·61, which is about 0.92 at 60 frames per
            // second, so the damping strength depends on the frame time.
            m_owner.TheBody.State.Velocity.Linear.Y *= 0.9f * dt * 61f;
            
                
            // LIMITE ON UP/DOWN ANGLE
            float maxAngle = 5f;
            // FLYING LEFT
            if (m_owner.TheDirection == Creature.Direction.LEFT)
            {
                // fly up
                if (m_flyState == FlyState.FLY_UP && m_flyingAngle <= MathHelper.ToRadians(180f + m_owner.MaxFlyingAngle))
                {
                    // Despite its name, maxAngle is a turn rate of 5 radians per second applied to
                    // the heading.
                    m_flyingAngle += dt * maxAngle;
                }
                // fly down
                if (m_flyState == FlyState.FLY_DOWN && m_flyingAngle >= MathHelper.ToRadians(100f))
                {
                    m_flyingAngle -= dt * maxAngle;
                }

                // limit the flying angle

                if (m_flyingAngle > MathHelper.ToRadians(180f + m_owner.MaxFlyingAngle))
                {
                    // Facing left, the heading is clamped to the range from 100 degrees to 180
                    // plus the maximum angle.
                    m_flyingAngle = MathHelper.ToRadians(180f + m_owner.MaxFlyingAngle);
                }
                if (m_flyingAngle < MathHelper.ToRadians(100f))
                {
                    m_flyingAngle = MathHelper.ToRadians(100f);
                }
            }
            else
            {
                // FLYING RIGHT
                if (m_flyState == FlyState.FLY_UP)
                {
                    // fly up
                    if (m_flyingAngle >= MathHelper.ToRadians(360f - m_owner.MaxFlyingAngle))
                    {
                        m_flyingAngle -= dt * maxAngle;
                    }

                    // fly down
                    if (m_flyingAngle <= MathHelper.ToRadians(100f))
                    {
                        m_flyingAngle -= dt * maxAngle;
                    }
                }
                    
                if (m_flyState == FlyState.FLY_DOWN)
                {
                    // fly up
                    if (m_flyingAngle <= MathHelper.ToRadians(80f))
                    {
                        m_flyingAngle += dt * maxAngle;
                    }

                    // fly down
                    if (m_flyingAngle >= MathHelper.ToRadians(315f))
                    {
                        m_flyingAngle += dt * maxAngle;
                    }
                }

                // limit the flying angle
                if (m_flyingAngle < MathHelper.ToRadians(360f - m_owner.MaxFlyingAngle) && 
                    m_flyingAngle > MathHelper.ToRadians(180f))
                {
                    // Facing right, a heading that falls between 180 degrees and the upper limit
                    // is pushed back to 360 minus the maximum angle.
                    m_flyingAngle = MathHelper.ToRadians(360f - m_owner.MaxFlyingAngle);
                }
                if (m_flyingAngle > MathHelper.ToRadians(80f) && m_flyingAngle < MathHelper.ToRadians(180f))
                {
                    // A heading between 80 and 180 degrees is clamped down to 80 degrees.
                    m_flyingAngle = MathHelper.ToRadians(80f);
                }
            }


            if (m_flyingAngle < MathHelper.TwoPi)
            {
                m_flyingAngle += MathHelper.TwoPi;
            }
            if (m_flyingAngle > MathHelper.TwoPi)
            {
                m_flyingAngle -= MathHelper.TwoPi;
            }
                

            Vector2D XYForce;
            XYForce = new Vector2D();
            
            float deltaX = targetXSpeed - m_owner.TheBody.State.Velocity.Linear.X;
            
            // Only the horizontal error is used: mass times the gap between the target and the
            // current X velocity.
            XYForce.X = m_owner.TheBody.Mass.Mass * deltaX;
            
            // set flying angle
            XYForce.Angle = m_flyingAngle;
            // The vector is given m_flyingAngle as its direction before it is applied, so the push
            // follows the heading rather than pure X.
            m_owner.TheBody.ApplyForce(XYForce);
        }

        // PLAYER CONTROL
        public override void up()
        {
            // The input handlers only record intent; update() turns the heading on the next
            // frames.
            m_flyState = FlyState.FLY_UP;
        }

        public override void down()
        {
            m_flyState = FlyState.FLY_DOWN;
        }

        public override void stop()
        {
            m_flyState = FlyState.FLY_STRAIGHT;

        }

        public override void left()
        {
            // FLY DOWN WHEN CHANGING DIRECTION
            if (m_owner.TheDirection == Creature.Direction.RIGHT)
            {
                // This happens only when actually reversing from right to left.
                flyALittleLower();
            }

            // FLY UPSIDE UP
            if (m_flyingAngle > MathHelper.ToRadians(270f) || m_flyingAngle < MathHelper.ToRadians(90f))
            {
                // Turning around happens only when the heading points rightward, that is, above
                // 270 or below 90 degrees.
                m_owner.TheDirection = Creature.Direction.LEFT;
                m_owner.TheRenderable.TheSpriteEffects = SpriteEffects.None;

                // rotate

                float angleToUp = MathHelper.ToRadians(270f) - m_flyingAngle;
                
                // Keeps the mirrored angle below 270 degrees; for 10 degrees, angleToUp becomes 260 minus
                // 360, giving 170 degrees.
                if (angleToUp > 0)
                {
                    angleToUp -= MathHelper.TwoPi;
                }
                // The heading is mirrored about 270 degrees. For example, 350 degrees gives
                // angleToUp of −80, and the result is 190 degrees.
                m_flyingAngle = MathHelper.ToRadians(270f) + angleToUp;
            }

            m_changeDirectionWhileFlyingCooldownTimer = m_changeDirectionTime;
        }

        public override void right()
        {
            // FLY DOWN WHEN CHANGING DIRECTION
            if (m_owner.TheDirection == Creature.Direction.LEFT)
            {
                flyALittleLower();
            }

            // FLY UPSIDE UP
            if (m_flyingAngle < MathHelper.ToRadians(270f) && m_flyingAngle > MathHelper.ToRadians(90f))
            {
                // The mirror case for right(), used when the heading points leftward, between 90
                // and 270 degrees.
                m_owner.TheDirection = Creature.Direction.RIGHT;
                m_owner.TheRenderable.TheSpriteEffects = SpriteEffects.FlipHorizontally;

                // rotate

                float angleToUp = MathHelper.ToRadians(270f) - m_flyingAngle;
                // Mirrors about 270 degrees: 190 degrees gives angleToUp of 80, and the result is
                // 350 degrees.
                m_flyingAngle = MathHelper.ToRadians(270f) + angleToUp;
            }

            m_changeDirectionWhileFlyingCooldownTimer = m_changeDirectionTime;
        }

        private void flyALittleLower()
        {
            // The 0.05 radian nudge is about 2.9 degrees, and its sign depends on the direction
            // before the turn.
            if (m_owner.TheDirection == Creature.Direction.LEFT)
                m_flyingAngle -= 0.05f;
            else
                m_flyingAngle += 0.05f;
        }

        public float getFlyingAngle()
        {
            // Returns radians in the same convention that update() uses.
            return m_flyingAngle;        
        }

        public override void jump()
        {
            m_owner.setMovement("TheGame.Falling");
        }
    }
}
