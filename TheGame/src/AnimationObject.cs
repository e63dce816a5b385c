using PerfectGameEngine;

namespace TheGame
{
    /// <summary>
    /// A one-shot effect without a body. It plays its animation once and removes itself when the
    /// animation's time is over, whether or not it was on screen.
    /// </summary>
    public class AnimationObject : Entity
    {
        private float m_timeLeft;

        /// <summary>
        /// The time the animation takes to play once.
        /// </summary>
        public float TimeLeft
        {
            get { return m_timeLeft; }
            set { m_timeLeft = value; }
        }

        public override void control(float dt)
        {
            m_timeLeft -= dt;
            if (m_timeLeft <= 0)
            {
                deleteMe();
            }
        }

        /// <summary>
        /// Not saved: an effect lasts under a second.
        /// </summary>
        public override void save(System.Xml.XmlTextWriter writer)
        {
        }
    }
}
