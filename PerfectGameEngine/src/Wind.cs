/*
 * Keeps one shared wind force that drifts randomly and stays within ±1.5 on each axis. Each update
 * nudges both components by a random step scaled by changeSpeed and dt, then clamps them. In
 * FULL_LEFT or FULL_RIGHT mode, the horizontal component is then pinned to the left or right
 * limit, while the vertical one keeps drifting.
 */
using AdvanceMath;

namespace PerfectGameEngine
{
    public class Wind
    {
        private static Wind m_instance;
        public Vector2D m_force;

        public enum WindMode { NORMAL, FULL_LEFT, FULL_RIGHT}; 
        public WindMode m_windMode = WindMode.NORMAL;
        public float changeSpeed = 10;

        private Wind()
        {
        }

        public static Wind Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new Wind();
                }
                return m_instance;
            }
        }

        public void update(float dt)
        {
            // Next(-100,100) returns -100 to 99, so each step factor lies between -1 and 0.99.
            // Example: with changeSpeed 10 and dt 0.016, an axis moves by at most 0.16 per update.
            float xChange = (Helper.random.Next(-100,100)) / 100.0f;
            float yChange = (Helper.random.Next(-100,100)) / 100.0f;
            
            m_force = new Vector2D(m_force.X + xChange * changeSpeed * dt,
                m_force.Y + yChange * changeSpeed * dt);

            float max = 1.5f;
            if (m_force.X > max) m_force.X = max;
            if (m_force.X < -max) m_force.X = -max;
            if (m_force.Y > max) m_force.Y = max;
            if (m_force.Y < -max) m_force.Y = -max;

            // The mode is applied after clamping, so it overrides the random drift on X entirely.
            if (m_windMode == WindMode.FULL_LEFT)
            {
                m_force.X = -max;
            }
            else if (m_windMode == WindMode.FULL_RIGHT)
            {
                m_force.X = max;
            }

        }
    }
}
