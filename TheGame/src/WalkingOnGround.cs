/*
 * Moves a creature along the ground: left, right and stop choose target speeds, and each update
 * applies a force toward them on the body. While walking it also pushes the body along Y by
 * m_pressToGroundSpeed; stopping turns gravity off and zeroes motion, and left, right or jump turn
 * it back on. Losing ground contact for 0.2 seconds asks for Falling, and jump applies an upward
 * impulse and asks for Jumping, both through m_changeToThisMovement.
 */
using AdvanceMath;
using Microsoft.Xna.Framework.Graphics;

namespace TheGame
{
    public class WalkingOnGround : CreatureMovement
    {
        public enum WalkingActions
        {
            WALK_LEFT,
            WALK_RIGHT, 
            STOP
        };

        private WalkingActions m_currentWalkingAction = WalkingActions.STOP;

        private float m_walkingSpeed;
        private float m_pressToGroundSpeed;
        private float m_jumpForce;

        private float m_targetXSpeed;
        private float m_targetYSpeed;

        /// <summary>
        /// Seconds in a row without GroundDown; one frame with ground resets it, and with dt of
        /// 0.05 it reaches 0.2 after about four frames without ground.
        /// </summary>
        private float m_noGroundTimer;

        public WalkingOnGround(Creature owner, float walkingSpeed, float pressToGroundSpeed, float jumpForce)
            : base(owner)
        {
            m_walkingSpeed = walkingSpeed;
            m_pressToGroundSpeed = pressToGroundSpeed;
            m_jumpForce = jumpForce;
        }

        #region CreatureMovement Members

        public override void enter()
        {
            // Only the action is reset here; m_noGroundTimer keeps its value until the next update
            // checks GroundDown.
            m_currentWalkingAction = WalkingActions.STOP;
        }

        public override void update(float dt)
        {
            if (m_owner.GroundDown)
            {
                m_noGroundTimer = 0;
            }
            else
            {
                m_noGroundTimer += dt;
            }
            if (m_noGroundTimer >= 0.2f)
            {
                m_changeToThisMovement = "TheGame.Falling";
            }

            if (m_currentWalkingAction == WalkingActions.WALK_LEFT)
            {
                m_owner.TheDirection = Creature.Direction.LEFT;
                m_owner.TheRenderable.TheSpriteEffects = SpriteEffects.None;
                m_targetXSpeed = -m_walkingSpeed;
            }
            else if (m_currentWalkingAction == WalkingActions.WALK_RIGHT)
            {
                m_owner.TheDirection = Creature.Direction.RIGHT;
                m_owner.TheRenderable.TheSpriteEffects = SpriteEffects.FlipHorizontally;
                m_targetXSpeed = m_walkingSpeed;
            }
            else if (m_currentWalkingAction == WalkingActions.STOP)
            {
                m_targetXSpeed = 0;
            }
            
            // The Y target applies only while walking; when stopped both targets are zero.
            if( m_currentWalkingAction != WalkingActions.STOP) 
                m_targetYSpeed = m_pressToGroundSpeed;
            else
                m_targetYSpeed = 0;

            float frictionReduction = 0.75f;

            m_owner.TheBody.State.Velocity.Linear.X *= frictionReduction;
            
            // As in Jumping, each force is mass times the gap between target and current
            // acceleration; with a Y target of 100, a Y acceleration of 0 and a mass of 2, yForce
            // is 200.
            float xDelta = (m_targetXSpeed - m_owner.TheBody.State.Acceleration.Linear.X);
            float yDelta = (m_targetYSpeed - m_owner.TheBody.State.Acceleration.Linear.Y);

            float xForce = m_owner.TheBody.Mass.Mass * xDelta;
            float yForce = m_owner.TheBody.Mass.Mass * yDelta;

            m_owner.TheBody.ApplyForce(new Vector2D(xForce,yForce));
        }

        public override void left()
        {
            m_currentWalkingAction = WalkingActions.WALK_LEFT;
            m_owner.TheBody.IgnoresGravity = false;
        }

        public override void right()
        {
            m_currentWalkingAction = WalkingActions.WALK_RIGHT;
            m_owner.TheBody.IgnoresGravity = false;
        }

        public override void stop()
        {
            m_currentWalkingAction = WalkingActions.STOP;
            // With gravity off and velocity and acceleration zeroed, the force from update is zero
            // while the acceleration stays zero, until left, right or jump changes the action.
            m_owner.TheBody.IgnoresGravity = true;
            m_owner.TheBody.State.Velocity.Linear.X = 0;
            m_owner.TheBody.State.Velocity.Linear.Y = 0;
            m_owner.TheBody.State.Acceleration.Linear.X = 0;
            m_owner.TheBody.State.Acceleration.Linear.Y = 0;
        }

        public override void jump()
        {
            // Clearing forces and vertical velocity first makes every jump start from the same
            // impulse, whatever the body was doing; the negative Y matches Jumping's treatment of
            // positive Y velocity as the descent.
            m_owner.TheBody.ClearForces();
            m_owner.TheBody.State.Velocity.Linear.Y = 0;
            m_owner.TheBody.ApplyImpulse(new Vector2D(0, -m_jumpForce));
            // Gravity is restored because stop may have turned it off.
            m_owner.TheBody.IgnoresGravity = false;
            m_changeToThisMovement = "TheGame.Jumping";
        }

        #endregion
    }
}
