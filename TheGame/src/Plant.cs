/*
 * Places a plant at a fraction of the way along a ground line, with a random tint from a colour
 * theme and randomly drawn life-stage ages. setup registers for the line's change events, so the
 * plant follows moves of its line and deletes itself when the line is deleted; resetData takes
 * that handler off again. save and load persist age, size, colour, number and stage ages, and load
 * calls setNr so subclasses can pick a texture.
 */
namespace TheGame
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using PerfectGameEngine;
    using System;
    using System.Xml;

    public class Plant : Entity
    {
        public enum ColorTheme
        {
            FALL,
            ICE,
            VELVET,
            FOREST,
            STONE,
            TEST
        }

        public enum Phase
        {
            GROW,
            SWING,
            SPREAD,
            SHRINK
        }

        protected float m_age;
        /// <summary>
        /// All four stage ages come from NextDouble in [0, 1): swing is 20 to under 40, spread 40
        /// to under 50, shrink 50 to under 70 and death 70 to under 90, so they always fall in that
        /// order. They are drawn once at construction, and resetData does not redraw them.
        /// </summary>
        protected float m_deathAge = 70f + (((float)Helper.random.NextDouble()) * 20f);
        protected Microsoft.Xna.Framework.Color m_color;
        protected GroundLine m_groundLine;
        protected float m_groundAngle;
        protected int m_nr;
        protected float m_maxSize;
        /// <summary>
        /// Fraction of the line's length measured from its previous ground node: 0 is at that node
        /// and 1 is a full line length away.
        /// </summary>
        protected float m_positionAtLine;
        protected Phase m_phase;
        protected float m_shrinkAge = 50f + (((float)Helper.random.NextDouble()) * 20f);
        protected float m_size;
        protected float m_spreadAge = 40f + (((float)Helper.random.NextDouble()) * 10f);
        protected float m_swingAge = 20f + (((float)Helper.random.NextDouble()) * 20f);

        private ColorTheme m_colorTheme;

        public Plant()
        {
        }

        public float Rotation
        {
            get
            {
                return m_groundAngle;
            }
        }

        public float MaxSize
        {
            get
            {
                return m_maxSize;
            }
        }

        public float Age
        {
            get
            {
                return m_age;
            }
        }

        public float Size
        {
            get
            {
                return m_size;
            }
        }

        private void calculateTransformation()
        {
            // Walks from the line's previous node along the line's angle by length times fraction;
            // node (100, 200), angle 0, length 50 and fraction 0.5 give (125, 200).
            float previousX = m_groundLine.PreviousGroundNode.X;
            float previousY = m_groundLine.PreviousGroundNode.Y;
            m_groundAngle = m_groundLine.Rotation;
            m_x = previousX + (float)Math.Cos(m_groundAngle) * (float)m_groundLine.Length * m_positionAtLine;
            m_y = previousY + (float)Math.Sin(m_groundAngle) * (float)m_groundLine.Length * m_positionAtLine;
        }

        public void OnGroundLineChangeEvent(object sender, GroundLineChangeEventArgs args)
        {
            // Deletion and position changes are handled independently; any other kind of change is
            // ignored.
            if (args.TheKindOfChange == GroundLineChangeEventArgs.KindOfChange.Deleted)
            {
                deleteMe();
            }
            if (args.TheKindOfChange == GroundLineChangeEventArgs.KindOfChange.Position)
            {
                calculateTransformation();
            }
        }

        public override void resetData()
        {
            base.resetData();
            // The handler setup added goes with the line, so the reused plant hears only its new line.
            if (m_groundLine != null)
            {
                m_groundLine.ChangeEvent -= OnGroundLineChangeEvent;
            }
            m_groundLine = null;
            m_groundAngle = 0f;
            m_positionAtLine = 0f;
            m_age = 0f;
            m_size = 0f;
            m_maxSize = 0f;
            m_nr = 0;
            m_phase = Phase.GROW;
            m_color = Microsoft.Xna.Framework.Color.White;
            m_colorTheme = ColorTheme.TEST;
        }

        public void setup(GroundLine groundLine, float positionAtLine, ColorTheme colorTheme)
        {
            m_groundLine = groundLine;
            // Handler is added on every setup and taken off in resetData, so it stays registered
            // with the line while the plant lives.
            m_groundLine.ChangeEvent += OnGroundLineChangeEvent;
            m_positionAtLine = positionAtLine;
            // Next excludes its upper bound, so this yields 0.50 to 1.29 in steps of 0.01.
            m_maxSize = Helper.random.Next(50, 130) / 100f;
            m_colorTheme = colorTheme;
            if(m_colorTheme == ColorTheme.FALL)
            {
                // Red is drawn from 0.5 up to under 1.25 and blue is 1 − r, so r = 0.6 gives blue
                // 0.4, and r above 1 gives a negative blue input.
                float r = (float)(Helper.random.NextDouble() * 0.75 + 0.5);
                float g = (float)(Helper.random.NextDouble() * 0.5 + 0.5);
                float b = (float)(Helper.random.NextDouble() * 0.5 + 0.5);
                m_color = new Microsoft.Xna.Framework.Color(new Vector4(r, g, 1f - (r), 1f));
            }
            else if (m_colorTheme == ColorTheme.ICE)
            {
                float r = 1f - (float)(Helper.random.NextDouble() * 0.5 + 0.5);
                float g = (float)(Helper.random.NextDouble() * 0.5 + 0.5);
                float b = (float)(Helper.random.NextDouble() * 0.5 + 0.5);
                m_color = new Microsoft.Xna.Framework.Color(new Vector4(1f - (b), g, b, 1f));
            }
            else if (m_colorTheme == ColorTheme.VELVET)
            {
                float r = (float)(Helper.random.NextDouble() * 0.5 + 0.5);
                float g = (float)(Helper.random.NextDouble() * 0.5 + 0.5);
                float b = 1f - (float)(Helper.random.NextDouble() * 0.5 + 0.5);
                m_color = new Microsoft.Xna.Framework.Color(new Vector4(r + 0.15f, 1f - (g), 1f - (r), 1f));
            }
            else if (m_colorTheme == ColorTheme.FOREST)
            {
                float r = (float)(Helper.random.NextDouble() * 0.5 + 0.5);
                float g = (float)(Helper.random.NextDouble() * 0.5 + 0.5);
                float b = (float)(Helper.random.NextDouble() * 0.5 + 0.5);
                m_color = new Microsoft.Xna.Framework.Color(new Vector4(1f - (b), g, 1f - (r), 1f));
            }
            else if (m_colorTheme == ColorTheme.STONE)
            {
                float r = (float)(Helper.random.NextDouble() * 0.5 + 0.0);
                // The random parts are scaled by 0, so only r varies and the tint is a grey of 1 −
                // r, from just above 0.5 up to 1.
                float g = 1f - (float)(Helper.random.NextDouble() * 0.0 + 0.0);
                float b = 1f - (float)(Helper.random.NextDouble() * 0.0 + 0.0);
                m_color = new Microsoft.Xna.Framework.Color(new Vector4(1f - r, 1f - (r), 1f - (r), 1f));
            }
            else if (m_colorTheme == ColorTheme.TEST)
            {
                float r = (float)(Helper.random.NextDouble() * 0.75 + 0.5);
                float g = (float)(Helper.random.NextDouble() * 0.5 + 0.5);
                float b = (float)(Helper.random.NextDouble() * 0.5 + 0.5);
                m_color = new Microsoft.Xna.Framework.Color(new Vector4(1f - (g), 1f - (r), r - (b), 1f));
            }
            // Position is derived only once the line is set, and it is derived again whenever the
            // line reports a position change.
            calculateTransformation();
        }

        public override void save(XmlTextWriter writer)
        {
            // Writes the line by name and the fraction first, then the values that load reads.
            XmlHelpWriter.write(writer, "groundLine", m_groundLine.Name);
            XmlHelpWriter.write(writer, "positionAtLine", m_positionAtLine);
            XmlHelpWriter.write(writer, "name", m_name);
            XmlHelpWriter.write(writer, "age", m_age);
            XmlHelpWriter.write(writer, "maxSize", m_maxSize);
            XmlHelpWriter.write(writer, "nr", m_nr);
            XmlHelpWriter.write(writer, "size", m_size);
            // Only red, green and blue are stored; load rebuilds the colour with alpha 1.
            XmlHelpWriter.write(writer, "colorR", m_color.ToVector4().X);
            XmlHelpWriter.write(writer, "colorG", m_color.ToVector4().Y);
            XmlHelpWriter.write(writer, "colorB", m_color.ToVector4().Z);
            XmlHelpWriter.write(writer, "swingAge", m_swingAge);
            XmlHelpWriter.write(writer, "spreadAge", m_spreadAge);
            XmlHelpWriter.write(writer, "shrinkAge", m_shrinkAge);
            XmlHelpWriter.write(writer, "deathAge", m_deathAge);
        }

        public override void load(XmlNodeList xmlNodeList)
        {
            // Reads take no key, so their order must match save from name onward; the ground line
            // and its fraction are not read here.
            m_name = XmlHelpReader.readString(xmlNodeList);
            m_age = XmlHelpReader.readFloat(xmlNodeList);
            m_maxSize = XmlHelpReader.readFloat(xmlNodeList);
            m_nr = XmlHelpReader.readInt(xmlNodeList);
            // setNr runs before the remaining reads, so subclasses set their texture name from the
            // restored number.
            setNr(m_nr);
            m_size = XmlHelpReader.readFloat(xmlNodeList);
            float colorR = XmlHelpReader.readFloat(xmlNodeList);
            float colorG = XmlHelpReader.readFloat(xmlNodeList);
            float colorB = XmlHelpReader.readFloat(xmlNodeList);
            m_color = new Microsoft.Xna.Framework.Color(new Vector4(colorR, colorG, colorB, 1f));
            m_swingAge = XmlHelpReader.readFloat(xmlNodeList);
            m_spreadAge = XmlHelpReader.readFloat(xmlNodeList);
            m_shrinkAge = XmlHelpReader.readFloat(xmlNodeList);
            m_deathAge = XmlHelpReader.readFloat(xmlNodeList);
        }

        public virtual void setNr(int nr)
        {
        }

        public Microsoft.Xna.Framework.Color TheColor
        {
            get
            {
                return m_color;
            }
        }
    }
}
