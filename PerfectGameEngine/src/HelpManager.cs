/*
 * Shows one help image at a time, sliding it up from below the bottom of the view, letting it
 * sway, and sliding it back down. update moves the image vertically according to Mode. render
 * draws it with a sine-based rotation whenever an image name is set. show starts the slide up only
 * when nothing is showing, and hide starts the slide down. The sprite batch, sprite sheet and view
 * must be set up before the first render.
 */
using System;
using Physics2DDotNet;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using SpriteSheetRuntime;
using AdvanceMath;

namespace PerfectGameEngine
{
    public class HelpManager
    {
        /// <summary>
        /// WIGGLING has no motion of its own in update. The sway comes entirely from render's
        /// rotation.
        /// </summary>
        public enum Mode { GOING_UP, WIGGLING, GOING_DOWN, HIDDEN }

        #region private variables
        private static HelpManager m_instance;
        private SpriteBatch m_spriteBatch;
        private ContentManager m_contentManager;
        private SoundBank m_soundBank;
        private SpriteSheet m_spriteSheet;
        private float m_y;
        private Mode m_mode = Mode.HIDDEN;
        private float m_wiggleTimer;
        private string m_image = "";
        #endregion

        #region constructors and class functions
        // singleton
        private HelpManager()
        { }
        
        public static HelpManager Instance
        {
            // singleton accessor
            get
            {
                if (m_instance == null)
                {
                    m_instance = new HelpManager();
                }

                return m_instance;
            }
        }

        #endregion

        #region public functions
        public void setGraphicsDevices(SpriteBatch spriteBatch, ContentManager contentManager)
        {
            m_spriteBatch = spriteBatch;
            m_contentManager = contentManager;
        }

        public void setSpriteSheet(SpriteSheet spriteSheet)
        {
            m_spriteSheet = spriteSheet;
        }

        public void setSoundBank(SoundBank soundBank)
        {
            m_soundBank = soundBank;
        }

		/// <summary>
		/// The image moves at 1300 pixels per second. Starting at Height + 300, it reaches Height
		/// after about 0.23 s and switches to WIGGLING. Going down, it reaches Height + 300 again,
		/// becomes HIDDEN, and its name is cleared so that show will accept a new image.
		/// </summary>
		public void update(float dt)
        {
            if (m_mode == Mode.GOING_UP)
            {
                m_y -= dt * 1300;

                if (m_y <= View.Instance.Height)
                {
                    m_mode = Mode.WIGGLING;
                }
            }
            else if (m_mode == Mode.GOING_DOWN)
            {
                m_y += dt * 1300;

                if (m_y >= View.Instance.Height + 300)
                {
                    m_mode = Mode.HIDDEN;
                    m_image = "";
                }
            }
        }

        /// <summary>
        /// The wiggle timer advances 10 per second, giving a rotation of sin(t) * 0.1 radians,
        /// roughly ±5.7 degrees. The 200x308 image is drawn at x = Width - 200, pivoting around
        /// (100, 280) in the source rectangle.
        /// </summary>
        public void render(float dt)
        {
            if (m_image != "")
            {
                Vector2 position = new Vector2(View.Instance.Width - 200, m_y);
                float rotation = 0.0f;
                m_wiggleTimer += dt * 10;
                rotation = (float)Math.Sin(m_wiggleTimer) * 0.1f;

                m_spriteBatch.Draw(m_spriteSheet.Texture, new Rectangle((int)position.X, (int)position.Y, 200, 308), m_spriteSheet.SourceRectangle(m_image),
            
                Color.White, rotation, new Vector2(200 / 2, 280), SpriteEffects.None, 0.95f);
            }
        }

        /// <summary>
        /// Ignored while any image is set, including while one is still sliding down.
        /// </summary>
        public void show(string helpImageName)
        {
            if (m_image == "")
            {
                m_image = helpImageName;
                m_y = View.Instance.Height + 300;
                m_wiggleTimer = 0;
                m_mode = Mode.GOING_UP;
            }
        }

        /// <summary>
        /// Only changes the mode. The image stays visible until update carries it past Height +
        /// 300.
        /// </summary>
        public void hide()
        {
            m_mode = Mode.GOING_DOWN;
        }

        public void reset()
        {
            m_image = "";
            m_y = View.Instance.Height + 300;
            m_wiggleTimer = 0;
            m_mode = Mode.HIDDEN;
        }
        #endregion
    }
}
