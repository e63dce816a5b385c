using PerfectGameEngine;

namespace TheGame
{
    /// <summary>
    /// The player's reappearing after the flood teleport: held still for a second, then back to
    /// WalkingOnGround if on ground, or Falling.
    /// </summary>
    public class Plopp : CreatureMovement
    {
        private float m_timer;

        public Plopp(Creature owner)
            : base(owner)
        {
        }

        public override void enter()
        {
            m_timer = 1f;
        }

        public override void update(float dt)
        {
            Helper.clearAll(m_owner.TheBody);
            m_timer -= dt;
            if (m_timer <= 0)
            {
                m_owner.checkForGround();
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
