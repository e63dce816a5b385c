/*
 * A creature movement whose enter and update do nothing, so the creature gets no movement from it
 * while it is current.
 */
namespace TheGame
{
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
}
