/*
 * A single camera maps world positions to screen positions by subtracting its top-left corner,
 * tests visibility, and moves toward a target entity. followTarget steers the corner so that the
 * target's body position lands on a center point, with speed proportional to the distance and
 * clamped. update adds a decaying random shake. Renderables and Sea read its position through
 * Instance.
 */
using Microsoft.Xna.Framework;

namespace PerfectGameEngine
{
    public sealed class View
    {
        static View m_instance;

        float m_x;
        float m_y;
        int m_width;
        int m_height;
        float m_xSpeed;
        float m_ySpeed;
        float m_maxSpeed;
        public float YAdjust
        {
            get { return m_yAdjust; }
            set { m_yAdjust = value; }
        }
        /// <summary>
        /// Gain on vertical distance in followTarget, in place of the fixed 1.5 used horizontally.
        /// </summary>
        private float m_yAcc = 2f;
        public float YAcc
        {
            get { return m_yAcc; }
            set { m_yAcc = value; }
        }
        /// <summary>
        /// Added to the target's desired y in followTarget; at -180 the target appears 180 pixels
        /// below the center point.
        /// </summary>
        private float m_yAdjust = -180;

        float m_targetX;
        float m_targetY;
        /// <summary>
        /// Extra world units around the view rectangle that isOnScreen still counts as visible.
        /// </summary>
        float m_margin;

        Entity m_target;

        float m_shakeLevel;

        /// <summary>
        /// Screen point the target is steered toward; defaults to the middle of the 640x480 view.
        /// </summary>
        Vector2 m_centerPoint;

        

        public enum TargetFacingDirection
        {
            LEFT,
            RIGHT,
            CENTER
        }

        private TargetFacingDirection m_targetFacingDirection = TargetFacingDirection.CENTER;

        private View() 
        {
            m_width = 640;
            m_height = 480;
            m_x = 0;
            m_y = 0;

            m_centerPoint = new Vector2( 320f, 240f );
        }

        public static View Instance
        {
            get
            {
                if ( m_instance == null )
                {
                    m_instance = new View();
                }
                return m_instance;
            }
        }

        public void update( float dt )
        {
            // Each axis moves by a random amount in (-shake, +shake], and the offset stays in the
            // position afterwards.
            m_x += m_shakeLevel - (float)Helper.random.NextDouble() * m_shakeLevel * 2;
            m_y += m_shakeLevel - (float)Helper.random.NextDouble() * m_shakeLevel * 2;

            // Shake decays by 50 per unit of dt and clamps at 0: a level of 10 lasts 0.2 units of
            // dt.
            m_shakeLevel -= dt * 50;

            if ( m_shakeLevel < 0 )
            {
                m_shakeLevel = 0;
            }
        }

        public float ShakeLevel
        {
            get { return m_shakeLevel; }
            set { m_shakeLevel = value; }
        }

        public void setMargin( float margin )
        {
            m_margin = margin;
        }

        public void setSize( int width, int height )
        {
            m_width = width;
            m_height = height;
            resetCenterPoint();
        }

        public void setPosition( float x, float y )
        {
            m_x = x;
            m_y = y;
        }

        public void resetCenterPoint()
        {
            m_centerPoint.X = m_width / 2;
            // Integer division of the size: a 641-wide view gets center x 320.
            m_centerPoint.Y = m_height / 2;
        }

        /********************************** hacky hack */

        public void setCenterPoint( float percentX, float percentY, bool newHack)
        {
            if ( !newHack )
            {
                m_centerPoint.X = m_width * percentX;
                m_centerPoint.Y = m_height * percentY;
            }
            else
            {
                // Example: width 640 and percentX 0.1 give center x 320 - 100 = 220.
                m_centerPoint.X = m_width/2 - 1000*percentX;
                m_centerPoint.Y = m_height * percentY;
            }
        }

        public Entity Target
        {
            get { return m_target; }
            set { m_target = value; }
        }

        public void followTarget( float dt )
        {
            if ( m_target != null )
            {
                // Desired top-left is the body position minus the center point, so the target ends
                // up on that screen point.
                m_targetX = m_target.TheBody.State.Position.Linear.X - m_centerPoint.X;
                m_targetY = m_target.TheBody.State.Position.Linear.Y - m_centerPoint.Y + m_yAdjust;

                float dx = m_targetX - m_x;
                float dy = m_targetY - m_y;
                //framrörelse
                m_xSpeed = dx * 1.5f;
                // Speed is proportional to the remaining distance, so the camera eases in: dx of
                // 100 gives 150 before clamping.
                m_ySpeed = dy * m_yAcc;

                // The clamp uses m_maxSpeed, which starts at 0, so the camera does not move here
                // until setMaxSpeed gives a positive value.
                if ( m_xSpeed > m_maxSpeed ) m_xSpeed = m_maxSpeed;
                if ( m_ySpeed > m_maxSpeed ) m_ySpeed = m_maxSpeed;
                if ( m_xSpeed < -m_maxSpeed ) m_xSpeed = -m_maxSpeed;
                if ( m_ySpeed < -m_maxSpeed ) m_ySpeed = -m_maxSpeed;
                m_x += m_xSpeed * dt;
                m_y += m_ySpeed * dt;
            }
        }

        public void centerViewOnTarget()
        {
            if ( m_target != null )
            {
                centerViewOn( m_target.TheBody.State.Position.Linear.X, m_target.TheBody.State.Position.Linear.Y );
            }
        }

        public void move( float dx, float dy )
        {
            m_x += dx;
            m_y += dy;
        }

        public float X
        {
            get { return m_x; }
            set { m_x = value; }
        }

        public float Y
        {
            get { return m_y; }
            set { m_y = value; }
        }

        public int Height
        {
            get { return m_height; }
        }

        public int Width
        {
            get { return m_width; }
        }

        public bool isOnScreen( Vector2 positionInWorld )
        {
            // Strict bounds: with X 100, width 640 and margin 50, a point is visible only for x
            // strictly between 50 and 790.
            return ( positionInWorld.X > m_x - m_margin && positionInWorld.X < m_x + m_width + m_margin && positionInWorld.Y > m_y - m_margin && positionInWorld.Y < m_y + m_height + m_margin );
        }

        public Vector2 worldToScreenCoordinate( Vector2 positionInWorld )
        {
            return new Vector2( positionInWorld.X - m_x, positionInWorld.Y - m_y );
        }

        public Vector2 screenToWorldCoordinate( Vector2 positionOnScreen )
        { 
            return new Vector2( positionOnScreen.X + m_x, positionOnScreen.Y + m_y );
        }

        public void centerViewOn( float worldXCoordinate, float worldYCoordinate )
        {
            // Sets the corner directly, ignoring the center point and m_yAdjust that followTarget
            // uses.
            m_x = worldXCoordinate - m_width/2;
            m_y = worldYCoordinate - m_height/2;
        }

        public void setMaxSpeed( float maxSpeed )
        {
            m_maxSpeed = maxSpeed;
        }

        public TargetFacingDirection TheTargetFacingDirection
        {
            get { return m_targetFacingDirection; }
            set { m_targetFacingDirection = value; }
        }
    }
}
