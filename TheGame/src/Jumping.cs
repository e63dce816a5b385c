/*
 * Steers a creature in the air after a jump: left, right and stop pick a horizontal target speed,
 * and each update pushes the body toward it with a force. The movement asks to switch to Falling
 * by setting m_changeToThisMovement once the body moves downward or, after a short grace time,
 * touches something solid. Jump switches to Fly only when the owner has that movement.
 */
using AdvanceMath;
using Microsoft.Xna.Framework.Graphics;

namespace TheGame
{
    public class Jumping : CreatureMovement
    {
        public enum JumpingActions
        {
            JUMP_LEFT,
            JUMP_RIGHT,
            JUMP_UP
        };

        private JumpingActions m_currentJumpingAction = JumpingActions.JUMP_UP;

        private float m_xSpeedStat;

        private float m_targetXSpeed;

        /// <summary>
        /// Seconds since enter; contacts in the first 0.2 seconds of the jump do not end it.
        /// </summary>
        private float m_jumpTime;

        public Jumping(Creature owner, float xSpeedStat)
            : base(owner)
        {
            m_xSpeedStat = xSpeedStat;
        }

        #region CreatureMovement Members

        public override void enter()
        {
            m_currentJumpingAction = JumpingActions.JUMP_UP;
            m_owner.playJumpSound();
            m_jumpTime = 0;
        }
        
        public override void update(float dt)
        {
            m_jumpTime += dt;

            // WalkingOnGround starts a jump with a negative Y impulse, so a positive Y velocity
            // here means the body is descending.
            if (m_owner.TheBody.State.Velocity.Linear.Y > 0)
            {
                m_currentJumpingAction = JumpingActions.JUMP_UP;
                m_changeToThisMovement = "TheGame.Falling";
            }

            if (m_owner.CollisionWithSolidThing)
            {
                if (m_jumpTime > 0.2f)
                {
                    m_currentJumpingAction = JumpingActions.JUMP_UP;
                    m_changeToThisMovement = "TheGame.Falling";
                    m_owner.playCrashIntoWallSound();
                }
            }

            if (m_currentJumpingAction == JumpingActions.JUMP_LEFT)
            {
                m_owner.TheDirection = Creature.Direction.LEFT;
                // Left uses the unflipped sprite and right the horizontally flipped one, as in
                // WalkingOnGround.
                m_owner.TheRenderable.TheSpriteEffects = SpriteEffects.None;
                m_targetXSpeed = -m_xSpeedStat;
            }
            else if (m_currentJumpingAction == JumpingActions.JUMP_RIGHT)
            {
                m_owner.TheDirection = Creature.Direction.RIGHT;
                m_owner.TheRenderable.TheSpriteEffects = SpriteEffects.FlipHorizontally;
                m_targetXSpeed = m_xSpeedStat;
            }
            else if (m_currentJumpingAction == JumpingActions.JUMP_UP)
            {
                m_targetXSpeed = 0;
            }

            float frictionReduction = 0.75f;

            // X velocity loses a quarter on each update, before the force is applied.
            m_owner.TheBody.State.Velocity.Linear.X *= frictionReduction;

            // The force is mass times the gap between the target speed and the body's current X
            // acceleration; with a target of 200, an acceleration of 50 and a mass of 2 it is 300.
            float xDelta = (m_targetXSpeed - m_owner.TheBody.State.Acceleration.Linear.X);

            float xForce = m_owner.TheBody.Mass.Mass * xDelta;

            m_owner.TheBody.ApplyForce(new Vector2D(xForce, 0));
        }

        public override void left()
        {
            m_currentJumpingAction = JumpingActions.JUMP_LEFT;
        }

        public override void right()
        {
            m_currentJumpingAction = JumpingActions.JUMP_RIGHT;
        }

        public override void stop()
        {
            m_currentJumpingAction = JumpingActions.JUMP_UP;
        }

        public override void jump()
        {
            // Does nothing if the owner has no Fly movement.
            if (m_owner.movementExists("TheGame.Fly"))
            {
                m_owner.setMovement("TheGame.Fly");
            }
        }

        #endregion
    }
}
