/*
 * Plant variant drawn from one of three texture families. setup gives it a random size and its
 * kind. deleteMe returns the object to the shared Grass pool for reuse.
 */
namespace TheGame
{
    using PerfectGameEngine;
    using System.Xml;

    public class Grass : Plant
    {
        public enum GrassType
        {
            NORMAL,
            SPIKY,
            SMOKE_HOLE
        }

        private GrassType m_grassType;

        public Grass()
        {
        }

        public override void control(float dt)
        {
        }

        public override void deleteMe()
        {
            base.deleteMe();
            // Returned after base cleanup; a reused object gets its state back only through setup.
            GenericObjectPool<Grass>.Instance.freeObject(this);
        }

        public override void save(XmlTextWriter writer)
        {
            XmlHelpWriter.write(writer, "type", (int)m_grassType);
            base.save(writer);
        }

        public void setup(GroundLine groundLine, float positionAtLine, Plant.ColorTheme colorTheme, GrassType grassType)
        {
            base.setup(groundLine, positionAtLine, colorTheme);
            // NextDouble is in [0, 1), so the size lies from 0.25 up to just under 0.75.
            m_size = ((float)Helper.random.NextDouble()) * 0.5f + 0.25f;
            m_grassType = grassType;
        }

        public override void setNr(int nr)
        {
            string texturePrefix = "";
            if (m_grassType == GrassType.NORMAL)
            {
                texturePrefix = "Grass";
            }
            else if (m_grassType == GrassType.SPIKY)
            {
                texturePrefix = "SpikyGrass";
            }
            else if (m_grassType == GrassType.SMOKE_HOLE)
            {
                texturePrefix = "SmokeHole";
            }
            m_nr = nr;
            FlowerRenderable renderable = m_renderable as FlowerRenderable;
            // The texture name is the kind's prefix plus the number, so SPIKY with nr 3 gives
            // "SpikyGrass3".
            renderable.TextureName = texturePrefix + m_nr.ToString();
        }
    }
}
