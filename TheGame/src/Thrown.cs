namespace TheGame
{
    /// <summary>
    /// Thrown leaves the creature to gravity and collisions. It checks for ground itself, because
    /// AiCreature skips that check while a creature is thrown, and after half a second goes on to
    /// WalkingOnGround if it has landed or to Falling if not. InWater and Eat override enter and
    /// update with empty bodies; nothing switches to them.
    /// </summary>
    public class Thrown : CreatureMovement
    {
        private float m_time;

        public Thrown(Creature owner):base(owner)
        {

        }

        public override void enter()
        {
            m_time = 0;
            m_owner.TheBody.IgnoresGravity = false;
        }

        public override void update(float dt)
        {
            m_time += dt;
            m_owner.checkForGround();
            if (m_time > 0.5f)
            {
                if (m_owner.GroundDown)
                {
                    m_changeToThisMovement = "TheGame.WalkingOnGround";
                }
                else
                {
                    m_changeToThisMovement = "TheGame.Falling";
                }
            }
        }

    }
}
