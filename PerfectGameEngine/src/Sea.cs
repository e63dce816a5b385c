/*
 * Draws a translucent sea as one stretched texture from a world height Level downward across the
 * view, and holds the level that World reads for its water physics. MeasureData pairs an entity
 * with a distance.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace PerfectGameEngine
{
    public sealed class Sea
    {
        static Sea m_instance;
        
        private Sea() 
        {
            // Untinted at 30 percent alpha.
            m_color = new Color( new Vector4( 1, 1, 1, 0.3f ) );
        }

        public static Sea Instance
        {
            get
            {
                if ( m_instance == null )
                {
                    m_instance = new Sea();
                }
                return m_instance;
            }
        }

        
        float m_level;

        public float Level
        {
            get { return m_level; }
            set { m_level = value; }
        }

        Color m_color;
        public Color TheColor
        {
            get { return m_color; }
            set { m_color = value; }
        }

        SpriteBatch m_spriteBatch;
        ContentManager m_contentManager;
        Texture2D m_texture;

        public void render( float dt )
        {
            float heightAdjust = View.Instance.Y;
            // Only Y is converted to screen space, so the sea always spans screen x from 0 to the
            // view width, whatever View.X is, reaching 4000 pixels below its surface at depth 0.9.
            m_spriteBatch.Draw( m_texture, new Rectangle( 0, (int)(m_level-heightAdjust), View.Instance.Width, 4000 ), null, m_color, 0.0f, new Vector2( 0.0f, 0.0f ), SpriteEffects.None, 0.9f );
            
        }
        public void setGraphicsDevices( SpriteBatch spriteBatch, ContentManager contentManager )
        {
            m_spriteBatch = spriteBatch;
            m_contentManager = contentManager;
        }
        public void setGraphicsContent()
        {
            m_texture = m_contentManager.Load<Texture2D>( "Sea" );
        }
    }

    public class MeasureData
    {
        public Entity entity;
        public float distance;
    }
}
