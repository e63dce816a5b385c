/*
 * Draws the player from a sprite-sheet animation at a position that eases toward the owning
 * Player's real position on each call, then draws the lift arm, any carried object and a fading
 * bubble over it. render skips all drawing while the player is dead; otherwise
 * improvedAnimationRender moves the smoothed position, steps the frame, draws the body and calls
 * renderArmTexture. setLiftArmTexture has to run before the arm or bubble can be drawn, because it
 * loads both textures. The smoothed coordinates are public, so other code can read or reset them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using AdvanceMath;
using PerfectGameEngine;

namespace TheGame
{
    public class PlayerRenderable : Animation
    {
        Texture2D m_arm;
        Texture2D m_bubble;
        bool m_showLiftArm;
        /// <summary>
        /// Eased position that trails the owner's X and Y; the body, arm and bubble are all placed
        /// from this rather than from the raw position.
        /// </summary>
        float m_smoothedXPos;
        float m_smoothedYPos;
        float m_xDif;
        float m_yDif;

        public float SmoothedXPos
        {
            get { return m_smoothedXPos; }
            set { m_smoothedXPos = value; }
        }

        public float SmoothedYPos
        {
            get { return m_smoothedYPos; }
            set { m_smoothedYPos = value; }
        }

        public PlayerRenderable(Entity owner)
            : base(owner)
        {
        }

        public override void render(float dt)
        {
            // Requires the owner to be a Player, because the cast result is used without a null
            // check.
            Player player = m_owner as Player;

            if (player.Dead == false)
            {
                improvedAnimationRender(dt, player);
            }
        }

        private void renderArmTexture(float dt, Player owner)
        {
            if (m_showLiftArm && owner != null)
            {
                // Horizontal offset from the smoothed position to the arm anchor, 19 when facing
                // left and 28 otherwise; the anchor sits 45 units above the smoothed y.
                int distance = 0;
                if (owner.TheDirection == Player.Direction.LEFT)
                {
                    distance = 19;
                }
                else
                {
                    distance = 28;
                }
                Vector2 textureCoordinates = new Vector2(m_smoothedXPos + distance, m_smoothedYPos - 45.0f);
                Vector2 screenCoordinatePlayer = View.Instance.worldToScreenCoordinate(textureCoordinates);

                // The carried object is moved in world units relative to the arm anchor, 50 to its
                // left when facing left and 5 to its right otherwise, plus 5 lower, and then
                // rendered, so it follows the eased player.
                if (owner.CarriedObject != null)
                {
                    if (owner.TheDirection == Player.Direction.LEFT)
                    {
                        owner.CarriedObject.setPosition(textureCoordinates.X - 50.0f, textureCoordinates.Y + 5.0f);
                    }
                    else
                    {
                        owner.CarriedObject.setPosition(textureCoordinates.X + 5.0f, textureCoordinates.Y + 5.0f);
                    }
                    owner.CarriedObject.render(dt);
                }

                // Hides the arm during the TheGame.Plopp movement; the 64x49 destination rotates
                // around point (56,23) of the arm texture and uses the body's flip.
                if (owner.currentMovement() != "TheGame.Plopp")
                {
                    m_spriteBatch.Draw(m_arm, new Rectangle((int)(screenCoordinatePlayer.X), (int)(screenCoordinatePlayer.Y), 64, 49), null, Color.White, 0.0f, new Vector2(56.0f, 23.0f), m_spriteEffects, 0.6f);
                }
            }
        }

        public void setLiftArmTexture()
        {
            m_arm = m_contentManager.Load<Texture2D>("LiftArm");
            m_bubble = m_contentManager.Load<Texture2D>("Bubble");
        }

        public bool ShowLiftArm
        {
            get { return m_showLiftArm; }
            set { m_showLiftArm = value; }
        }

        protected void improvedAnimationRender(float dt, Player player)
        {
            m_xDif = m_owner.X - m_smoothedXPos;
            m_yDif = m_owner.Y - m_smoothedYPos;

            float strength = 20.0f;

            // Closes the fraction strength*dt of the remaining gap: at dt 0.016 that is 32%, so
            // going from 100 toward 200 lands at 132; at dt 0.05 it jumps straight to the target
            // and above that it overshoots.
            m_smoothedXPos += m_xDif * strength * dt;
            m_smoothedYPos += m_yDif * strength * dt;

            Vector2 position = new Vector2(m_smoothedXPos, m_smoothedYPos);

            if (m_visible && View.Instance.isOnScreen(position))
            {
                Vector2 screenCoordinate = View.Instance.worldToScreenCoordinate(position);

                if (!m_pause)
                {
                    m_frame += dt * m_animationSpeed;
                }

                // Looping animations wrap to frame 0 once the truncated frame reaches the frame
                // count, and any fractional excess is dropped.
                if (m_loop)
                {
                    if ((int)m_frame >= m_nrOfFrames)
                    { m_frame = 0; }
                    m_animationEnded = false;
                }
                else if ((int)m_frame >= m_nrOfFrames)
                {
                    // Holds the last frame for non-looping animations: with 8 frames, m_frame
                    // becomes the float just under 8, which truncates to frame 7, and any next step
                    // reaches 8 again, so the end stays flagged.
                    m_frame = System.MathF.BitDecrement(m_nrOfFrames);
                    m_animationEnded = true;
                }
                else
                {
                    m_animationEnded = false;
                }

                int width = m_frameWidth;
                int height = m_frameHeight;

                // Maps the frame index to a sheet cell: with 4 columns and 64x64 frames, frame 6
                // is column 2, row 1, which gives source x 128 and y 64.
                int x = (int)m_frame % m_nrOfCols * m_frameWidth;
                int y = (int)m_frame / m_nrOfCols * m_frameHeight;

                float rotation = 0;

                if (m_useBodyRotation)
                {
                    rotation = m_owner.Rotation;
                }
                else
                {
                    rotation = m_rotation;
                }

                // The destination is scaled by m_size, while the source rectangle stays at one
                // frame's size.
                m_spriteBatch.Draw(m_texture, new Rectangle((int)screenCoordinate.X, (int)screenCoordinate.Y, (int)(width * m_size), (int)(height * m_size)), new Rectangle(x, y, width, height),
                                    m_tintColor, rotation, m_hotspot, m_spriteEffects, m_depth);

                renderArmTexture(dt, player);

                if (player.StarberryEffectTimer > 0.0f && player.currentMovement() != "TheGame.Plopp")
                {
                    float size = 1.0f;
                    // While the timer falls from InvisibleHatTime to 0.25 below it, the size grows
                    // from 0.75 to 1.0; a timer 0.1 below gives 0.85. Alpha is
                    // timer/InvisibleHatTime + 0.1, so it fades toward 0.1 as the timer runs down,
                    // and during Fly the bubble moves 40 pixels lower.
                    if (player.StarberryEffectTimer > World.InvisibleHatTime - 0.25f)
                    {
                        size = World.InvisibleHatTime + 0.75f - player.StarberryEffectTimer;
                    }
                    int dist = 0;
                    if (player.currentMovement() == "TheGame.Fly")
                    {
                        dist = 40;
                    }
                    m_spriteBatch.Draw(m_bubble, new Rectangle((int)screenCoordinate.X, (int)screenCoordinate.Y + dist, (int)(248 * size), (int)(247 * size)), null, new Color(new Vector4(1.0f, 1.0f, 1.0f, player.StarberryEffectTimer / World.InvisibleHatTime + 0.1f)), 0.0f, new Vector2(128.0f, 178.0f), SpriteEffects.None, 0.601f);
                }

                // Records whether the body was drawn on this call, which covers both the visible
                // flag and the on-screen test.
                m_isOnScreen = true;
            }
            else
            {
                m_isOnScreen = false;
            }
        }

    }
}
