/*
 * Queues on-screen strings for a frame and draws them into a SpriteBatch the caller has already
 * begun, each with a one-pixel drop shadow. It works like the debug writer but keeps its own font,
 * batch and queue. Strings stay queued until flush is called.
 */
using System.Collections.Generic;
using Physics2DDotNet;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace PerfectGameEngine
{
    public class Text
    {
        public string text;
        public Vector2 position;
    }

    public class NormalTextWriter
    {
        #region private variables
        private static NormalTextWriter m_instance;
        private SpriteFont m_font;
        private SpriteBatch m_spriteBatch;
        /// <summary>
        /// Drawn in the order the strings were queued. It grows until flush is called.
        /// </summary>
        private Queue<Text> m_texts = new Queue<Text>();
        #endregion

        #region constructors and class functions
        // singleton
        private NormalTextWriter()
        { }

        public static NormalTextWriter Instance
        {
            // singleton accessor
            get
            {
                if (m_instance == null)
                {
                    m_instance = new NormalTextWriter();
                }

                return m_instance;
            }
        }

        public void setGraphics(SpriteBatch spriteBatch, SpriteFont spriteFont)
        {
            m_spriteBatch = spriteBatch;
            m_font = spriteFont;
        }

        public void drawString(string text, Vector2 position)
        {
            Text t = new Text();
            t.text = text;
            t.position = position;
            m_texts.Enqueue(t);
        }

        /// <summary>
        /// Each string is drawn white at layer 0.98 and black one pixel up and left at layer 0.99.
        /// The sort mode given to SpriteBatch.Begin decides which copy is on top.
        /// </summary>
        public void render()
        {
            foreach (Text t in m_texts)
            {
                m_spriteBatch.DrawString(m_font, t.text, t.position, Color.White, 0.0f, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0.98f);
                m_spriteBatch.DrawString(m_font, t.text, new Vector2(t.position.X - 1, t.position.Y - 1), Color.Black, 0.0f, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0.99f);
            }
        }

        /// <summary>
        /// Must run each frame after render, or old strings are drawn again.
        /// </summary>
        public void flush()
        {
            m_texts.Clear();
        }
        #endregion
    }
}
