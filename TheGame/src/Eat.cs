/*
 * A creature movement that hands its creature to the base; enter and update do nothing.
 */
namespace TheGame
{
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
