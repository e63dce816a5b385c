using PerfectGameEngine;

namespace TheGame
{
    /// <summary>
    /// A light boat: its body weighs less than the water it displaces, so it floats on the sea.
    /// It saves and loads the Entity fields.
    /// </summary>
    public class Boat : Entity
    {
        public Boat()
            : base()
        { }
    }
}
