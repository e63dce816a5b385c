/*
 * Base for one movement mode of a Creature: the owner calls enter when switching to it, update
 * each frame and leave when switching away. The input hooks do nothing unless a mode overrides
 * them. A mode asks for a switch by setting ChangeToThisMovement to the target's full type name,
 * and the empty string means stay.
 */
namespace TheGame
{
    using Microsoft.Xna.Framework.Graphics;
    using PerfectGameEngine;

    public abstract class CreatureMovement
    {
        public CreatureMovement(Creature owner)
        {
            this.m_owner = owner;
        }

        public virtual void down()
        {
        }

        public abstract void enter();
        public virtual void left()
        {
        }

        public virtual void leave()
        {
        }

        public virtual void right()
        {
        }

        public abstract void update(float dt);
        public virtual void up()
        {
        }

        public string ChangeToThisMovement
        {
            get
            {
                return this.m_changeToThisMovement;
            }
            set
            {
                this.m_changeToThisMovement = value;
            }
        }

        public virtual void jump()
        {
        }

        public virtual void stop()
        {
        }

        protected string m_changeToThisMovement = "";
        protected Creature m_owner;
    }
}
