/*
 * Declares two empty Entity subclasses, Door and FinalDoor, adding no members.
 */
using PerfectGameEngine;

namespace TheGame
{
    public class Door:Entity
    {
        public Door()
            : base()
        { }
    }
    public class FinalDoor : Entity
    {
        public FinalDoor()
            : base()
        { }
    }
}
