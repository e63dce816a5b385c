/*
 * Builds the shared collision ignorers that ground lines and entities attach to their physics
 * bodies, using group 1 for ground and group 2 for entities. setup must run before any static
 * field is read, because they stay null until then. In each ignorer, Groups names the groups its
 * body belongs to, and IgnoredGroups names the groups it won't collide with.
 */
using Physics2DDotNet.Ignorers;

namespace PerfectGameEngine
{
    public class CollisionGroups
    {
        public const int GROUND = 1;
        public const int ENTITY = 2;

        public static AdvGroupIgnorer s_ground_groundIgnorer;
        public static AdvGroupIgnorer s_ground_groundAndEntityIgnorer;
        public static AdvGroupIgnorer s_entity_entityIgnorer;
        public static AdvGroupIgnorer s_entity_noIgnorer;
        

        public static void setup()
        {
            s_ground_groundIgnorer = new AdvGroupIgnorer();
            s_ground_groundIgnorer.Groups.Add(GROUND);
            s_ground_groundIgnorer.IgnoredGroups.Add(GROUND);

            s_entity_entityIgnorer = new AdvGroupIgnorer();
            s_entity_entityIgnorer.Groups.Add(ENTITY);
            s_entity_entityIgnorer.IgnoredGroups.Add(ENTITY);

            // A ground body that passes through both other ground and entities.
            s_ground_groundAndEntityIgnorer = new AdvGroupIgnorer();
            s_ground_groundAndEntityIgnorer.Groups.Add(GROUND);
            s_ground_groundAndEntityIgnorer.IgnoredGroups.Add(GROUND);
            s_ground_groundAndEntityIgnorer.IgnoredGroups.Add(ENTITY);

            // this is to ignore nothing.
            s_entity_noIgnorer = new AdvGroupIgnorer();
            s_entity_noIgnorer.Groups.Add(ENTITY);
        }

    }
}
