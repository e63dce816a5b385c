using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PerfectGameEngine;

namespace TheGame
{
    /// <summary>
    /// Draws a Plant standing on its ground line: the texture named by TextureName, bottom centre
    /// at the plant's foot, scaled by the plant's size, turned to the ground angle and tinted with
    /// the plant's colour. It swings gently with the plant's age.
    /// </summary>
    public class FlowerRenderable : BasicRenderable
    {
        public FlowerRenderable(Entity owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Setting the name loads the texture, so setGraphicsDevices must have run.
        /// </summary>
        public string TextureName
        {
            set
            {
                m_texture = m_contentManager.Load<Texture2D>(value);
                m_hotspot = new Vector2(m_texture.Width / 2, m_texture.Height);
            }
        }

        public override void render(float dt)
        {
            // Plant.Rotation is the ground angle; it hides Entity.Rotation, so the owner is read
            // as a Plant.
            Plant plant = m_owner as Plant;
            Vector2 posInWorld = new Vector2(plant.X, plant.Y);

            if (m_visible && View.Instance.isOnScreen(posInWorld))
            {
                Vector2 view_pos = View.Instance.worldToScreenCoordinate(posInWorld);
                // Up to 0.05 radians either way, one swing about every 3 seconds.
                float rotation = plant.Rotation + (float)Math.Sin(plant.Age * 2) * 0.05f;
                m_spriteBatch.Draw(m_texture, new Rectangle((int)view_pos.X, (int)view_pos.Y, (int)(m_texture.Width * plant.Size), (int)(m_texture.Height * plant.Size)), null, plant.TheColor, rotation, m_hotspot, m_spriteEffects, m_depth);
                m_isOnScreen = true;
            }
            else
            {
                m_isOnScreen = false;
            }
        }
    }
}
