/*
 * Holds a named group of entities. It drives their per-frame render and update and answers lookups
 * by name and by nearest-of-type. update also removes entities through Entity.deleteMe when their
 * body has left the world borders or sits within 10 units of the origin on both axes. Names can be
 * reassigned as "Entity_<list name>_<index>" so that getEntity has something distinct to match on.
 */
using System;
using System.Collections.Generic;

namespace PerfectGameEngine
{
    public class EntityList
    {
        public string Name
        {
            get
            {
                return m_name;
            }
        }

        private string m_name = "";
        private List<Entity> m_ents = new List<Entity>();

        public EntityList(string name)
        {
            m_name = name;
        }

        public void add(Entity e)
        {
            m_ents.Add(e);
        }

        public void remove(Entity e)
        {
            m_ents.Remove(e);
        }

        /// <summary>
        /// Returns the live list, not a copy, so changes made by the caller change this group.
        /// </summary>
        public List<Entity> getEnts()
        {
            return m_ents;
        }

        /// <summary>
        /// Carried entities are skipped here, so whatever carries them is left to draw them.
        /// </summary>
        public void render(float dt)
        {
            foreach (Entity ent in m_ents)
            {
                if (ent.Carried == false)
                {
                    ent.render(dt);
                }
            }
        }

        /// <summary>
        /// Each entity updates first, and its body position is checked afterwards. Entities without
        /// a body are never removed by these checks.
        /// </summary>
        public void update(float dt)
        {
            foreach (Entity ent in m_ents)
            {
                ent.update(dt);

                if (ent.TheBody != null)
                {
                    if (outsideBorders(ent.TheBody.State.Position.Linear.X, ent.TheBody.State.Position.Linear.Y))
                    {
                        ent.deleteMe();
                    }

                    // ents that are created at the same position, position 0,0 is error..
                    if (Math.Abs(ent.TheBody.State.Position.Linear.X) < 10 && Math.Abs(ent.TheBody.State.Position.Linear.Y) < 10)
                    {
                        ent.deleteMe();
                        Logger.Instance.log("Error! " + ent.ToString() + " created at 0, 0.");
                    }
                }
            }
        }

        /// <summary>
        /// Strict comparisons against the World borders, so a point lying exactly on a border
        /// counts as inside.
        /// </summary>
        public bool outsideBorders(float x, float y)
        {
            if (x < World.Instance.LeftBorder ||
                x > World.Instance.RightBorder ||
                y < World.Instance.TopBorder ||
                y > World.Instance.BottomBorder)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each entity runs its own deleteMe before the list is emptied.
        /// </summary>
        public void deleteAll()
        {
            foreach (Entity ent in m_ents)
            {
                ent.deleteMe();
            }
            m_ents.Clear();
        }

        /// <summary>
        /// Linear search that returns the first entity whose name matches, or null if none does.
        /// </summary>
        public Entity getEntity(string name)
        {
            foreach (Entity ent in m_ents)
            {
                if (name == ent.Name)
                {
                    return ent;
                }
            }

            return null;
        }

        public int Count
        {
            get
            {
                return m_ents.Count;
            }
        }

        /// <summary>
        /// Index-based names follow list order. For example, in list "Enemies" the third entity
        /// becomes "Entity_Enemies_2".
        /// </summary>
        public void setUniqueNames()
        {
            for (int i = 0; i < m_ents.Count; i++)
            {
                m_ents[i].Name = "Entity_" + m_name + "_" + i;
            }
        }

        /// <summary>
        /// GetType() == type matches only the exact type, not subclasses. Distances are compared
        /// squared and the square root is taken once at the end. For example, from (0,0) an entity
        /// at (3,4) gives 25 and then a distance of 5. If nothing matches, entity is null and
        /// distance is positive infinity. The cached X/Y values are used, so results reflect
        /// positions as of the last render.
        /// </summary>
        public MeasureData findClosest(Type type, Microsoft.Xna.Framework.Vector2 position, Entity ignoreThis)
        {
            float shortestSquaredDistance = float.PositiveInfinity;
            float squaredDistance = 0;
            
            Entity closestEntity = null;

            foreach (Entity ent in m_ents)
            {
                if (!ent.IgnoreWhenSearchingForClosest)
                {
                    if (ent.GetType() == type && ent != ignoreThis)
                    {
                        squaredDistance = (float)Math.Pow(position.X - ent.X, 2) + (float)Math.Pow(position.Y - ent.Y, 2);

                        if (squaredDistance < shortestSquaredDistance)
                        {
                            shortestSquaredDistance = squaredDistance;
                            closestEntity = ent;
                        }
                    }
                }
            }

            MeasureData ret = new MeasureData();
            ret.entity = closestEntity;
            ret.distance = (float)Math.Pow(shortestSquaredDistance, 0.5f);

            return ret;
        }

        /// <summary>
        /// Matches by exact type, like findClosest, and leaves removal from the group to each
        /// entity's deleteMe.
        /// </summary>
        public void destroyAllOfType(Type type)
        {
            foreach (Entity ent in m_ents)
            {
                if (ent.GetType() == type)
                {
                    ent.deleteMe();
                }
            }
        }
    }
}
