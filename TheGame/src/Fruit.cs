/*
 * Models a fruit entity that grows, ages and ends as a seed. control moves the fruit through its
 * phases: GROW raises the size to 1, NORMAL ages it, and GETTING_EATEN shrinks it and turns off
 * its collisions. control also marks the fruit for release once it has any collision and tints it
 * darker with age. A fruit ends through ageing past 20 or through getStomped; both paths spawn a
 * splash if the fruit is on screen, return it to the Fruit pool and drop a seed matching its fruit
 * type. save and load write and read its fields through XML before handing over to the base
 * entity.
 */
using PerfectGameEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml;


namespace TheGame
{
    public class Fruit
        : Entity
    {
        /// <summary>
        /// The phase and type start as UNDEFINED and must be set from outside; control changes the
        /// phase only from GROW to NORMAL.
        /// </summary>
        public enum FruitPhase { GROW, NORMAL, GETTING_EATEN, UNDEFINED };
        public enum FruitType { BLUEBERRY, LINGON, CLOUDBERRY, STARBERRY, ONION, UNDEFINED };

        /// <summary>
        /// Age in seconds of dt; once it passes 20 in a phase other than GETTING_EATEN, the fruit
        /// is removed and seeded.
        /// </summary>
        private float m_age = 0;
        private bool m_releaseMe = false;
        private float m_foodValue = 0;
        /// <summary>
        /// Render scale kept between 0 and 1 by control.
        /// </summary>
        private float m_size = 0;

        private FruitPhase m_phase = FruitPhase.UNDEFINED;

        private FruitType m_fruitType = FruitType.UNDEFINED;


        /// <summary>
        /// Puts every field back to its initializer value on top of the base reset.
        /// </summary>
        public override void resetData()
        {
            base.resetData();

            m_age = 0;
            m_releaseMe = false;
            m_foodValue = 0;
            m_size = 0;

            m_phase = FruitPhase.UNDEFINED;
            m_fruitType = FruitType.UNDEFINED;
        }

        /// <summary>
        /// Writes its own fields first, then the base entity's data.
        /// </summary>
        public override void save(XmlTextWriter writer)
        {
            XmlHelpWriter.write(writer, "fruitType", (int)m_fruitType);
            XmlHelpWriter.write(writer, "age", m_age);
            XmlHelpWriter.write(writer, "releaseMe", m_releaseMe);
            XmlHelpWriter.write(writer, "size", m_size);
            XmlHelpWriter.write(writer, "phase", (int)m_phase);

            base.save(writer);
        }

        /// <summary>
        /// Reads values from the node list one after another and then passes the list to the base
        /// entity.
        /// </summary>
        public override void load(XmlNodeList xmlNodeList)
        {
            m_age = XmlHelpReader.readFloat(xmlNodeList);
            m_releaseMe = XmlHelpReader.readBool(xmlNodeList);
            m_size = XmlHelpReader.readFloat(xmlNodeList);
            m_phase = (FruitPhase)XmlHelpReader.readInt(xmlNodeList);

            base.load(xmlNodeList);
        }

        public FruitType TheFruitType
        {
            get { return m_fruitType; }
            set { m_fruitType = value; }
        }
        
        public float FoodValue
        {
            get { return m_foodValue; }
            set { m_foodValue = value; }
        }

        public float Age
        {
            get { return m_age; }
            set { m_age = value; }
        }

        public override void control(float dt)
        {
            // m_collisions is locked while it is counted; any entry in it marks this fruit for release.
            lock (m_collisions)
            {
                if (m_collisions.Count > 0)
                {
                    m_releaseMe = true;
                }
            }

            if (m_phase == FruitPhase.GETTING_EATEN)
            {
                m_body.IsCollidable = false; //don't want do detect the colisions of a berry that gets lift up
                Helper.clearAll(m_body);

                // The fruit shrinks by one size unit per second, clamped at 0. Age does not
                // advance in this phase, so the age-based removal below never fires while the
                // fruit is being eaten.
                m_size -= dt;
                if (m_size <= 0)
                {
                    m_size = 0;
                }
            }
            else
            {
                if (m_phase == FruitPhase.GROW)
                {
                    // Starting from size 0, growth takes about one second of accumulated dt, then
                    // the phase switches to NORMAL at size 1.
                    m_size += dt;
                    if (m_size >= 1.0F)
                    {
                        m_size = 1;
                        m_phase = FruitPhase.NORMAL;
                    }
                }

                m_age += dt;

                if (m_age > 20)
                {
                    // m_x and m_y still hold the fruit's position after deleteMe, so createSeed
                    // places the seed where the fruit was.
                    if (m_renderable.isOnScreen())
                    {
                        GameEntityFactory.Instance.createAnimationObject(
                            GameEntityFactory.AnimationObjectType.PLOPP, m_x, m_y);
                    }
                    deleteMe();
                    createSeed();
                }
            }
            m_renderable.Size = m_size;

            // Each channel falls by 1/20 per second of age. At age 10 the tint is (1.25, 1.5,
            // 1.0), and at age 20 it is (0.75, 1.0, 0.5), so the fruit darkens as it nears
            // removal.
            m_renderable.TintColor = new Color(new Vector3((35.0F - m_age) / 20.0F, (40 - m_age) / 20.0F, (30 - m_age) / 20.0F));
        }

        private void createSeed()
        {
            // Maps each fruit type to its tree seed at the fruit's position; an UNDEFINED type
            // spawns no seed.
            int count = 1;

            for (int i = 0; i < count; ++i)
            {
                if (m_fruitType == FruitType.BLUEBERRY)
                {
                    GameEntityFactory.Instance.createSeed(m_x, m_y, Seed.SeedType.BLUEBERRY_TREE);

                }
                else if (m_fruitType == FruitType.LINGON)
                {
                    GameEntityFactory.Instance.createSeed(m_x, m_y, Seed.SeedType.LINGON_TREE);

                }
                else if (m_fruitType == FruitType.CLOUDBERRY)
                {
                    GameEntityFactory.Instance.createSeed(m_x, m_y, Seed.SeedType.CLOUDBERRY_TREE);

                }
                 else if (m_fruitType == FruitType.STARBERRY)
                {
                    GameEntityFactory.Instance.createSeed(m_x, m_y, Seed.SeedType.STARBERRY_TREE);

                }
                else if (m_fruitType == FruitType.ONION)
                {
                    GameEntityFactory.Instance.createSeed(m_x, m_y, Seed.SeedType.ONION_TREE);  
                }
            }
        }




        public bool ReleaseMe
        {
            get
            {
                return m_releaseMe;
            }
            set
            {
                m_releaseMe = value;
            }
        }

 

        public void getStomped()
        {
            // Ends the fruit the same way ageing does: a splash if on screen, removal, then a
            // seed.
            if (m_renderable.isOnScreen())
            {
                GameEntityFactory.Instance.createAnimationObject(GameEntityFactory.AnimationObjectType.PLOPP, m_x, m_y);
            }
            deleteMe();
            createSeed();
        }

        public void getEaten()
        {
            // This only sets the phase; the shrinking and collision removal happen in later
            // control calls.
            m_phase = FruitPhase.GETTING_EATEN;
        }

        #region "CTOR and DTORS and factory"

        public override void deleteMe()
        {
            base.deleteMe();
            // The base cleanup runs first, then the instance goes back to the Fruit pool.
            GenericObjectPool<Fruit>.Instance.freeObject(this);
        }

        public FruitPhase TheFruitPhase
        {
            get
            {
                return m_phase;
            }
            set
            {
                m_phase = value;
            }
        }

        public float Size
        {
            get
            {
                return m_size;
            }
            set
            {
                m_size = value;
            }
        }

        #endregion

    }
}
