/*
 * Draws an owner entity's image through a shared SpriteBatch in three forms: a whole texture, a
 * named region of a sprite sheet, or a grid of animation frames cut from one texture. Each render
 * reads the owner's X and Y and asks View whether that point is on screen. If it is, render
 * converts the point to screen coordinates and draws there, scaled by Size and tinted.
 * setGraphicsDevices must run before setGraphicsContent, which loads through the ContentManager,
 * and both must run before render, which needs the SpriteBatch already begun. The visibility
 * result is kept for isOnScreen().
 */
using SpriteSheetRuntime;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace PerfectGameEngine
{
    /// <summary>
    /// The base 'renderable';
    /// </summary>
    public abstract class Renderable
    {
        /// <summary>
        /// dt is only used by Animation, to advance its frame counter.
        /// </summary>
        public abstract void render( float dt );
    }

    /// <summary>
    /// A basic renderable that simply renders one image
    /// </summary>
    public class BasicRenderable : Renderable
    {
        /// <summary>
        /// Drawing objects set by setGraphicsDevices; render and setGraphicsContent dereference
        /// them, so they must be set first.
        /// </summary>
        protected SpriteBatch m_spriteBatch;
        protected ContentManager m_contentManager;

        protected Texture2D m_texture;
        protected SpriteEffects m_spriteEffects;

        protected Entity m_owner;

        /// <summary>
        /// Origin passed to SpriteBatch.Draw, in source texture pixels: the point placed at the
        /// owner's screen position and rotated around.
        /// </summary>
        protected Vector2 m_hotspot;

        /// <summary>
        /// Layer depth for SpriteBatch.Draw, normally between 0 and 1; it only changes draw order
        /// when the batch is begun with a depth sort mode.
        /// </summary>
        protected float m_depth;

        /// <summary>
        /// Result of the last render's visibility test; stays false until render has run once.
        /// </summary>
        protected bool m_isOnScreen;

        /// <summary>
        /// Scale factor for the drawn width and height; 1 draws at source size.
        /// </summary>
        protected float m_size = 1;
        protected float m_rotation;

        protected bool m_visible = true;

        /// <summary>
        /// When true, render takes the owner's rotation instead of m_rotation; Animation turns this
        /// off.
        /// </summary>
        protected bool m_useBodyRotation = true;

        protected Color m_tintColor = Color.White;




        public BasicRenderable( Entity owner )
        {
            m_owner = owner;
        }

        public override void render( float dt )
        {
            // The owner's position is both the point tested against the view and the point drawn
            // at. Nothing is drawn when Visible is false or the point is outside the view plus its
            // margin.
            Vector2 posInWorld = new Vector2( m_owner.X, m_owner.Y );

            if ( m_visible && View.Instance.isOnScreen( posInWorld ) )
            {
                Vector2 view_pos = View.Instance.worldToScreenCoordinate( posInWorld );
                int width = m_texture.Width;
                int height = m_texture.Height;

                if ( m_useBodyRotation )
                {
                    // Overwrites the stored rotation, so while body rotation is on, a value set
                    // through Rotation is lost here; the subclasses use a local variable instead.
                    m_rotation = m_owner.Rotation;
                }

                // Destination size is texture size times m_size, truncated: a 64x32 texture at
                // Size 1.5 draws 96x48. A null source rectangle draws the whole texture.
                m_spriteBatch.Draw( m_texture, new Rectangle( (int)view_pos.X, (int)view_pos.Y, (int)( width * m_size ), (int)( height * m_size ) ), null, m_tintColor, m_rotation, m_hotspot, m_spriteEffects, m_depth );
                m_isOnScreen = true;
            }
            else
            {
                m_isOnScreen = false;
            }
        }

        public void setGraphicsDevices( SpriteBatch spriteBatch, ContentManager contentManager )
        {
            m_spriteBatch = spriteBatch;
            m_contentManager = contentManager;
        }

        public void setGraphicsContent( string filename, Vector2 hotspot )
        {
            // The filename is a content asset name loaded by the ContentManager, so
            // setGraphicsDevices must have run.
            m_texture = m_contentManager.Load<Texture2D>( filename );
            m_hotspot = hotspot;
        }

        public void setDepth( float depth )
        {
            m_depth = depth;
        }

        public SpriteEffects TheSpriteEffects
        {
            get { return m_spriteEffects; }
            set { m_spriteEffects = value; }
        }

        public float Size
        {
            get { return m_size; }
            set { m_size = value; }
        }

        public float Rotation
        {
            get { return m_rotation; }
            set { m_rotation = value; }
        }

        /// <summary>
        /// Reports the outcome of the last render, not a fresh test of the current position.
        /// </summary>
        public bool isOnScreen()
        {
            return m_isOnScreen;
        }

        public bool Visible
        {
            get { return m_visible; }
            set { m_visible = value; }
        }

        public Color TintColor
        {
            get { return m_tintColor; }
            set { m_tintColor = value; }
        }
    }

    /// <summary>
    /// Draws one named region of a shared sprite sheet texture instead of a whole texture.
    /// </summary>
    public class BasicRenderableWithSpriteSheet : BasicRenderable
    {
        protected SpriteSheet m_spriteSheet;
        protected string m_textureName;

        public BasicRenderableWithSpriteSheet( Entity owner )
            : base( owner )
        {
        }

        public override void render( float dt )
        {
            Vector2 posInWorld = new Vector2( m_owner.X, m_owner.Y );

            if ( m_visible && View.Instance.isOnScreen( posInWorld ) )
            {
                Vector2 view_pos = View.Instance.worldToScreenCoordinate( posInWorld );
                // Region size comes from the sheet's source rectangle for m_textureName and is the
                // base for scaling, as texture size is in the base class.
                int width = m_spriteSheet.SourceRectangle( m_textureName ).Width;
                int height = m_spriteSheet.SourceRectangle( m_textureName ).Height;

                // Rotation is a local here, so m_rotation keeps a value set through Rotation even
                // while body rotation is on.
                float rotation = 0f;

                if ( m_useBodyRotation )
                {
                    rotation = m_owner.Rotation;
                }
                else
                {
                    rotation = m_rotation;
                }
                m_spriteBatch.Draw( m_spriteSheet.Texture, new Rectangle( (int)view_pos.X, (int)view_pos.Y, (int)( width * m_size ), (int)( height * m_size ) ), m_spriteSheet.SourceRectangle( m_textureName ), m_tintColor, rotation, m_hotspot, m_spriteEffects, m_depth );
                m_isOnScreen = true;
            }
            else
            {
                m_isOnScreen = false;
            }
        }

        /// <summary>
        /// Stores the sheet and region name without touching the ContentManager, so
        /// setGraphicsDevices is only needed here for the SpriteBatch.
        /// </summary>
        public void setGraphicsContent( SpriteSheet spriteSheet, string filename, Vector2 hotspot )
        {
            m_spriteSheet = spriteSheet;
            m_textureName = filename;
            m_hotspot = hotspot;
        }
    }

    /// <summary>
    /// Plays frames cut in row-major order from a grid on one texture, advancing a fractional frame
    /// counter by dt times the speed on each visible render.
    /// </summary>
    public class Animation : BasicRenderable
    {
        protected int m_nrOfFrames;

        protected int m_frameWidth;
        protected int m_frameHeight;

        protected int m_nrOfCols;
        protected int m_nrOfRows;

        /// <summary>
        /// Frames per unit of dt; m_frame keeps the fraction, so slow speeds still advance over
        /// several renders.
        /// </summary>
        protected float m_animationSpeed;
        protected float m_frame;

        protected bool m_pause;
        protected bool m_animationEnded;
        protected bool m_loop = true;


        public Animation( Entity owner ) : base( owner ) 
        {
            m_animationSpeed = 1.0f;
            m_useBodyRotation = false;
        }

        /// <summary>
        /// Order matters: setGraphicsContent loads the texture before setFrameSize reads its size.
        /// This overload passes frame height 0, which means one row as tall as the texture.
        /// </summary>
        public void setAll( float animationSpeed, string textureName, Vector2 hotspot, int framewidth, bool loop )
        {
            m_animationSpeed = animationSpeed;
            this.setGraphicsContent( textureName, hotspot );
            this.setFrameSize( framewidth, 0 );
            m_loop = loop;
        }

        /// <summary>
        /// Same as the overload above; a frameHeight of 0 here still means the full texture height.
        /// </summary>
        public void setAll( float animationSpeed, string textureName, Vector2 hotspot, int framewidth, bool loop, int frameHeight )
        {
            m_animationSpeed = animationSpeed;
            this.setGraphicsContent( textureName, hotspot );
            this.setFrameSize( framewidth, frameHeight );
            m_loop = loop;
        }

        /// <summary>
        /// Needs a loaded texture and a nonzero frame width and height. Example: a 256x128 texture
        /// with 64x64 frames gives 4 columns, 2 rows and 8 frames; pixels left over by the integer
        /// division are never used.
        /// </summary>
        public void setFrameSize( int frameWidth, int frameHeight )
        {
            m_frameWidth = frameWidth;
            if ( frameHeight == 0 )
            {
                m_frameHeight = m_texture.Height;
            }
            else
            {
                m_frameHeight = frameHeight;
            }

            m_nrOfCols = m_texture.Width / m_frameWidth;
            m_nrOfRows = m_texture.Height / m_frameHeight;
            m_nrOfFrames = m_nrOfCols * m_nrOfRows;
        }

        public void setAnimationSpeed( float animationSpeed ) { m_animationSpeed = animationSpeed; }

        public override void render( float dt )
        {
            Vector2 posInWorld = new Vector2( m_owner.X, m_owner.Y );

            if ( m_visible && View.Instance.isOnScreen( posInWorld ) )
            {
                Vector2 view_pos = View.Instance.worldToScreenCoordinate( posInWorld );
                // The counter only advances inside this visible branch, so an animation that is
                // hidden or off screen keeps its frame.
                if ( ! m_pause )
                {
                    m_frame += dt * m_animationSpeed;
                }

                if ( m_loop )
                {
                    // Wrapping to 0 drops any fractional overshoot: with 8 frames, a counter of
                    // 8.3 becomes 0, not 0.3.
                    if ( (int)m_frame >= m_nrOfFrames ) m_frame = 0;
                    m_animationEnded = false;
                }
                else
                {
                    if ( (int)m_frame >= m_nrOfFrames )
                    {
                        // Holds just under m_nrOfFrames, on the last frame, so any next step reaches
                        // m_nrOfFrames again and animationEnded stays true.
                        m_frame = System.MathF.BitDecrement(m_nrOfFrames);
                        m_animationEnded = true;
                    }
                    else
                    {
                        m_animationEnded = false;
                    }

                }

                int width = m_frameWidth;
                int height = m_frameHeight;

                // beräkna koordinaterna för detta frame
                int frameX = ( (int)m_frame % m_nrOfCols ) * m_frameWidth;

                int frameY = ( (int)m_frame / m_nrOfCols ) * m_frameHeight;

                float rotation = 0f;

                if ( m_useBodyRotation )
                {
                    rotation = m_owner.Rotation;
                }
                else
                {
                    rotation = m_rotation;
                }

                m_spriteBatch.Draw( m_texture, new Rectangle( (int)view_pos.X, (int)view_pos.Y, (int)( width * m_size ), (int)( height * m_size ) ), new Rectangle( frameX, frameY, width, height ), m_tintColor, rotation, m_hotspot, m_spriteEffects, m_depth );
                m_isOnScreen = true;
            }
            else
            {
                m_isOnScreen = false;
            }
        }

        public bool Pause
        {
            get { return m_pause; }
            set { m_pause = value;  }
        }

        /// <summary>
        /// Only rewinds; pause state is kept and animationEnded is recomputed on the next visible
        /// render.
        /// </summary>
        public void restart()
        {
            m_frame = 0;
        }

        public int Frame
        {
            get { return (int)m_frame; }
            // Reading truncates the counter; setting replaces the fractional part as well.
            set { m_frame = value; }
        }

        public Texture TheTexture
        {
            get { return m_texture; }
        }

        public int nrOfFrames()
        {
            return m_nrOfFrames;
        }
        public bool animationEnded()
        {
            return m_animationEnded;
        }
    }
}
