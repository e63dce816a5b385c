using System;
using System.Xml;
using PerfectGameEngine;

namespace TheGame
{
    /// <summary>
    /// A berry bush of one fruit type. It grows until its swing age, bears a fruit of its type every
    /// few seconds until its shrink age, then shrinks and removes itself at its death age.
    /// </summary>
    public class Tree : Plant
    {
        private static readonly string[] s_textureNames = { "BlueberryTree", "LingonTree", "CloudberryTree", "StarberryTree", "OnionTree" };

        private Fruit.FruitType m_fruitType;
        private float m_fruitTimer;

        public Fruit.FruitType TheFruitType
        {
            get { return m_fruitType; }
            set { m_fruitType = value; }
        }

        /// <summary>
        /// The texture follows the fruit type, so the type must be set first.
        /// </summary>
        public override void setNr(int nr)
        {
            m_nr = nr;
            FlowerRenderable renderable = m_renderable as FlowerRenderable;
            renderable.TextureName = s_textureNames[(int)m_fruitType];
        }

        public override void control(float dt)
        {
            m_age += dt;
            if (m_age < m_swingAge)
            {
                m_phase = Phase.GROW;
                m_size += dt * (m_maxSize / m_swingAge);
            }
            else if (m_age < m_shrinkAge)
            {
                m_phase = Phase.SWING;
                m_fruitTimer += dt;
                // A fruit every 8 seconds, dropped from 100 units above the tree's foot.
                if (m_fruitTimer > 8f)
                {
                    m_fruitTimer = 0;
                    float x = m_x + (float)Math.Cos(m_groundAngle - 1.57) * 100f * m_size;
                    float y = m_y + (float)Math.Sin(m_groundAngle - 1.57) * 100f * m_size;
                    GameEntityFactory.Instance.createFruit(x, y, m_fruitType);
                }
            }
            else if (m_age < m_deathAge)
            {
                m_phase = Phase.SHRINK;
                m_size -= dt * (m_maxSize / (m_deathAge - m_shrinkAge));
            }
            else
            {
                deleteMe();
            }
        }

        /// <summary>
        /// The fruit type goes before the Plant fields, because SaveManager reads it first.
        /// </summary>
        public override void save(XmlTextWriter writer)
        {
            XmlHelpWriter.write(writer, "fruitType", (int)m_fruitType);
            base.save(writer);
        }
    }
}
