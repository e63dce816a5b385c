/*
 * Flowers run a timed life cycle driven by control(dt), where the accumulated age picks the phase.
 * The flower grows, holds, drops seeds once as it starts to shrink, shrinks, and then returns
 * itself to the Flower object pool.
 */
using System;
using Microsoft.Xna.Framework;
using AdvanceMath;
using Physics2DDotNet;
using PerfectGameEngine;

namespace TheGame
{
    public class Flower : Plant
    {
        // Funs
        public override void deleteMe()
        {
            base.deleteMe();
            // base.deleteMe runs before the object is handed back to the pool, because once it is
            // freed the pool may reuse this instance.
            GenericObjectPool<Flower>.Instance.freeObject(this);
        }

        public override void setNr(int nr)
        {
            m_nr = nr;
            FlowerRenderable renderable = m_renderable as FlowerRenderable;
            // The texture name is built from the number, so setNr(3) selects "Flower3".
            renderable.TextureName = "Flower" + nr;
        }

        public override void control(float dt)
        {
            m_age += dt;
            if (m_age < m_swingAge)
            {
                m_phase = Phase.GROW;
                // Size rises linearly and reaches m_maxSize at m_swingAge; for example, with a
                // maximum of 1 and a swing age of 4, it adds 0.25 per second.
                m_size += dt * (m_maxSize / m_swingAge);
            }
            else if (m_age < m_spreadAge)
            {
                m_phase = Phase.SWING;
            }
            else if (m_age < m_shrinkAge)
            {
                m_phase = Phase.SPREAD;
            }
            else if (m_age < m_deathAge)
            {
                // The phase is still SPREAD only on the first tick inside the shrink window, so
                // seeds drop exactly once. If a single dt skips the whole window, no seeds drop at
                // all.
                if (m_phase == Phase.SPREAD)
                {
                    Vector2D offset = new Vector2D(0f, 0f);
                    // The offset is 100 units at the ground angle minus about a quarter turn,
                    // giving one spawn point that all seeds share.
                    offset.X = (float)Math.Cos(m_groundAngle - 1.57) * 100f;
                    offset.Y = (float)Math.Sin(m_groundAngle - 1.57) * 100f;
                    // NextDouble is in [0,1), so 5 times it truncates to 0–4, and adding 1 gives 1
                    // to 5 seeds.
                    int seedCount = (int)(5 * PerfectGameEngine.Helper.random.NextDouble()) + 1;
                    for (int i = 0; i < seedCount; i++)
                    {
                        GameEntityFactory.Instance.createSeed(m_x + offset.X, m_y + offset.Y, Seed.SeedType.FLOWER);
                    }

                }
                m_phase = Phase.SHRINK;
                // The shrink rate is chosen so the size falls back by m_maxSize across the span
                // from m_shrinkAge to m_deathAge.
                m_size -= dt * (m_maxSize / (m_deathAge - m_shrinkAge));
            }
            else
            {
                deleteMe();
            }

        }
    }
}
