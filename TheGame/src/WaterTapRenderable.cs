/*
 * Draws the water tap. When WaterTap.On is set, it also draws a column of animated water frames
 * from the tap down to the sea level. setTextures() must load the tap texture before render() uses
 * it.
 */
using Microsoft.Xna.Framework;
using PerfectGameEngine;
using Microsoft.Xna.Framework.Graphics;
using Physics2DDotNet.PhysicsLogics;
using Physics2DDotNet;
using AdvanceMath;

namespace TheGame
{
    public class WaterTapRenderable : Animation
    {
        // Vars
        private Texture2D m_tap;

        // Funs
        public WaterTapRenderable(Entity owner) : base(owner) { }

        public override void render(float dt)
        {
            Vector2 position = new Vector2(m_owner.X, m_owner.Y);

            if (m_visible)
            {
                Vector2 screenPosition = View.Instance.worldToScreenCoordinate(position);

                if (!m_pause)
                    m_frame += dt * m_animationSpeed;

                if (m_loop)
                {
                    // When looping, the frame wraps to 0 once its integer part reaches the frame
                    // count.
                    if ((int)m_frame >= m_nrOfFrames)
                        m_frame = 0;
                    m_animationEnded = false;
                }
                else if ((int)m_frame >= m_nrOfFrames)
                {
                    // Without looping, the frame is held just below the frame count, so the
                    // integer cast gives the last frame: 8 frames give 7.
                    m_frame = System.MathF.BitDecrement(m_nrOfFrames);
                    m_animationEnded = true;
                }
                else
                    m_animationEnded = false;

                int frameWidth = m_frameWidth;
                int frameHeight = m_frameHeight;

                // The frame index maps to a sprite-sheet cell. For example, frame 5 with 4 columns
                // is column 1, row 1.
                int xPos = ((int)m_frame % m_nrOfCols) * m_frameWidth;
                int yPos = ((int)m_frame / m_nrOfCols) * m_frameHeight;

                if (WaterTap.On)
                {
                    // One segment is drawn per 275 units between the tap and the sea level, so a
                    // 1100-unit gap gives 4 segments. A tap below the sea level gives a count of
                    // zero or less, and nothing is drawn.
                    int count = (int)((Sea.Instance.Level - m_owner.Y) / 275f);

                    for (int i = 0; i < count; ++i)
                    {
                        // Segments start 110 right of and 760 below the tap, with each one 275
                        // lower than the last.
                        m_spriteBatch.Draw(m_texture,
                            new Rectangle((int)(screenPosition.X + 110), (int)(760f + screenPosition.Y + 275 * i), (int)(frameWidth * m_size),
                            (int)(frameHeight * m_size)),
                            new Rectangle(xPos, yPos, frameWidth, frameHeight),
                            m_tintColor, 0.0f, m_hotspot, m_spriteEffects, m_depth);
                    }
                }

                // The tap is drawn at depth plus 0.01 so it sorts apart from the water column.
                m_spriteBatch.Draw(m_tap, new Rectangle((int)screenPosition.X, (int)screenPosition.Y, m_tap.Width, m_tap.Height),
                    new Rectangle(0, 0, m_tap.Width, m_tap.Height),
                    Color.White, 0.0f, new Vector2(0, 0), SpriteEffects.None, m_depth + 0.01f);
                m_isOnScreen = true;
            }
        }

        public void setTextures()
        {
            // This loads the "WaterTap" texture into m_tap, which render() draws every visible
            // frame.
            m_tap = m_contentManager.Load<Texture2D>("WaterTap");
        }
    }
}
