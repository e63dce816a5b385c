// Replaces SpriteSheetRuntime.SpriteSheet for this project: one texture plus named source rectangles in it.
// SpriteSheetMgr builds it from a loaded texture and adds the named regions.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime
{
    public class SpriteSheet
    {
        private Texture2D m_texture;
        private Dictionary<string, Rectangle> m_rectangles = new Dictionary<string, Rectangle>();

        public SpriteSheet(Texture2D texture)
        {
            m_texture = texture;
        }

        public Texture2D Texture
        {
            get { return m_texture; }
        }

        public void AddSourceRectangle(string name, Rectangle rectangle)
        {
            m_rectangles[name] = rectangle;
        }

        /// <summary>
        /// Throws KeyNotFoundException for a name that was never added.
        /// </summary>
        public Rectangle SourceRectangle(string name)
        {
            return m_rectangles[name];
        }
    }
}
