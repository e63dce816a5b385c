/*
 * Movement mode for a creature in the air. left, right and stop set a falling action, and each
 * update turns that action into facing, sprite flip and a target horizontal speed, damps
 * horizontal velocity and steers with a force. Landing requests a switch to walking, and jump
 * hands over to flying when the owner has that mode.
 */
namespace TheGame
{
    using AdvanceMath;
    using Microsoft.Xna.Framework.Graphics;
    using PerfectGameEngine;

    public class Falling : CreatureMovement
    {
        private FallingActions m_currentFallingAction;
        private float m_targetXSpeed;
        private float m_xSpeedStat;

        public Falling(Creature owner, float xSpeedStat) : base(owner)
        {
            this.m_currentFallingAction = FallingActions.FALL_DOWN;
            this.m_xSpeedStat = xSpeedStat;
        }

        public override void enter()
        {
            this.m_currentFallingAction = FallingActions.FALL_DOWN;
        }

        public override void left()
        {
            this.m_currentFallingAction = FallingActions.FALL_LEFT;
        }

        public override void right()
        {
            this.m_currentFallingAction = FallingActions.FALL_RIGHT;
        }

        public override void stop()
        {
            this.m_currentFallingAction = FallingActions.FALL_DOWN;
        }

        public override void jump()
        {
            // If the owner has no "TheGame.Fly" movement, jump does nothing.
            if (this.m_owner.movementExists("TheGame.Fly"))
            {
                this.m_owner.setMovement("TheGame.Fly");
            }
        }

        public override void update(float dt)
        {
            this.m_owner.TheBody.IgnoresGravity = false;
            if (this.m_owner.GroundDown)
            {
                this.m_owner.playHitGroundSound();
                // The owner's next updateMovement acts on this request; the rest of this update
                // still runs.
                this.m_changeToThisMovement = "TheGame.WalkingOnGround";
            }
            if (this.m_currentFallingAction == FallingActions.FALL_LEFT)
            {
                this.m_owner.TheDirection = Creature.Direction.LEFT;
                this.m_owner.TheRenderable.TheSpriteEffects = SpriteEffects.None;
                this.m_targetXSpeed = -this.m_xSpeedStat;
            }
            else if (this.m_currentFallingAction == FallingActions.FALL_RIGHT)
            {
                this.m_owner.TheDirection = Creature.Direction.RIGHT;
                this.m_owner.TheRenderable.TheSpriteEffects = SpriteEffects.FlipHorizontally;
                this.m_targetXSpeed = this.m_xSpeedStat;
            }
            else if (this.m_currentFallingAction == FallingActions.FALL_DOWN)
            {
                this.m_targetXSpeed = 0f;
            }
            float frictionReduction = 0.75f;
            // Cuts horizontal speed by a quarter on each update, so 100 becomes 75 and then 56.25.
            this.m_owner.TheBody.State.Velocity.Linear.X *= frictionReduction;
            // No steering force is applied while the creature touches any solid thing.
            if ((!this.m_owner.CollisionWithSolidThing && !this.m_owner.CollisionUpFront))
            {
                float xDelta = this.m_targetXSpeed - this.m_owner.TheBody.State.Acceleration.Linear.X;
                // The force is mass times the gap between the target speed and the body's current
                // horizontal acceleration value.
                float xForce = this.m_owner.TheBody.Mass.Mass * xDelta;
                Vector2D force = new Vector2D(xForce, 0f);
                this.m_owner.TheBody.ApplyForce(force);
            }
            // Any negative vertical velocity is cut to zero and pending forces are cleared, so
            // while this mode runs the body does not keep moving toward negative Y.
            if (this.m_owner.TheBody.State.Velocity.Linear.Y < 0f)
            {
                this.m_owner.TheBody.ClearForces();
                this.m_owner.TheBody.State.Velocity.Linear.Y = 0f;
            }
        }

        public enum FallingActions
        {
            FALL_LEFT,
            FALL_RIGHT,
            FALL_DOWN
        }
    }
}
