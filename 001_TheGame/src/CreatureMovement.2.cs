namespace TheGame
{
    /// <summary>
    /// Throw, InWater and Eat all override enter and update with empty bodies, so switching a
    /// creature into any of them leaves it unmoved until a body is written.
    /// </summary>
    public class Throw : CreatureMovement
    {
        public Throw(Creature owner):base(owner)
        {

        }

        public override void enter()
        {
        }

        public override void update(float dt)
        {
        }

    }


    public class InWater : CreatureMovement
    {
        public InWater(Creature creature)
            : base(creature)
        {

        }
        public override void enter()
        {
           
        }
        public override void update(float dt)
        {
            
        }
    }
    public class Eat : CreatureMovement
    {
        public Eat(Creature creature)
            : base(creature)
        {

        }
        public override void enter()
        {
            
        }
        public override void update(float dt)
        {
            
        }
    }
}
