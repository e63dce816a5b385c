/*
 * Collects debug strings during a frame and draws them later in one batch. drawString only queues
 * a text and its screen position. render draws everything queued into a SpriteBatch that the
 * caller has already begun. flush empties the queue. setGraphics must run before render. The queue
 * is kept between frames until flush is called, so callers should flush once per frame or the
 * strings pile up.
 */
using System.Collections.Generic;
using Physics2DDotNet;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace PerfectGameEngine
{
    /// <summary>
    /// One queued string and the screen position of its top-left corner, as passed to
    /// SpriteBatch.DrawString.
    /// </summary>
    public class DebugText
    {
        public string text;
        public Vector2 position;
    }

    public class DebugTextWriter
    {
        #region private variables
        /// <summary>
        /// Created lazily by Instance. Until then there is no writer, and one writer is shared by
        /// every caller.
        /// </summary>
        private static DebugTextWriter m_instance;
        private SpriteFont m_debugFont;
        private SpriteBatch m_spriteBatch;
        /// <summary>
        /// Queued in call order and drawn in that order. It only grows until flush clears it.
        /// </summary>
        private Queue<DebugText> m_texts = new Queue<DebugText>();
        #endregion

        #region constructors and class functions
        // singleton
        private DebugTextWriter()
        { }

        public static DebugTextWriter Instance
        {
            // singleton accessor
            get
            {
                if (m_instance == null)
                {
                    m_instance = new DebugTextWriter();
                }

                return m_instance;
            }
        }

        /// <summary>
        /// Stores the batch and font that render uses. Until this is called both are null.
        /// </summary>
        public void setGraphics(SpriteBatch spriteBatch, SpriteFont spriteFont)
        {
            m_spriteBatch = spriteBatch;
            m_debugFont = spriteFont;
        }

        public void drawString(string text, Vector2 position)
        {
            DebugText t = new DebugText();
            t.text = text;
            t.position = position;
            m_texts.Enqueue(t);
        }

        /// <summary>
        /// Each string is drawn twice: white at layer 0.98, and black one pixel up and left at
        /// layer 0.99, which gives a drop shadow. Which copy ends up on top depends on the sort
        /// mode the caller passed to SpriteBatch.Begin.
        /// </summary>
        public void render()
        {
            foreach (DebugText t in m_texts)
            {
                m_spriteBatch.DrawString(m_debugFont, t.text, t.position, Color.White, 0.0f, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0.98f);
                m_spriteBatch.DrawString(m_debugFont, t.text, new Vector2(t.position.X - 1, t.position.Y - 1), Color.Black, 0.0f, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0.99f);
            }
        }

        /// <summary>
        /// Drops all queued strings. Without this, strings queued in earlier frames are drawn
        /// again.
        /// </summary>
        public void flush()
        {
            m_texts.Clear();
        }
        #endregion
    }
}
