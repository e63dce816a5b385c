/*
 * Moves the shared View each frame in one of three modes: following its target at a capped speed,
 * holding still, or panning toward a set point. The single lazily created instance keeps the mode
 * and the pan target. Callers give a target with setPanTarget and set TheMode to PAN; update then
 * moves the view and switches itself back to NORMAL once it is close enough.
 */
using System;
using Microsoft.Xna.Framework;

namespace PerfectGameEngine
{
    public class CameraMan
    {
        public enum CameraMode {NORMAL, STATIONARY_CAMERA, PAN};
        
        private CameraMode m_cameraMode;

        private Vector2 m_panTarget;
        private float m_panSpeed = 450;

        private static CameraMan m_instance;

        public static CameraMan Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new CameraMan();
                }
                return m_instance;
            }
        }

        private CameraMan()
        {
        }

        public void update(float dt)
        {
            if (m_cameraMode == CameraMode.NORMAL)
            {
                View.Instance.setMaxSpeed(1000);
                View.Instance.followTarget(dt);
            }
            else if (m_cameraMode == CameraMode.STATIONARY_CAMERA)
            {
                View.Instance.setMaxSpeed(0);
            }
            else if (m_cameraMode == CameraMode.PAN)
            {
                // Offsets from the view's centre (its corner plus half its size) to the pan
                // target, in world units.
                float xDiff = m_panTarget.X - (View.Instance.X + View.Instance.Width/2);
                float yDiff = m_panTarget.Y - (View.Instance.Y + View.Instance.Height/2);
                // Clamping caps panning at m_panSpeed units per second on each axis. Nearer than
                // that, the speed is the remaining distance per second, so the pan eases in.
                // Example: a target 1000 units right gives xDiff 450, and with dt 0.1 the view
                // moves 45.
                if (xDiff > m_panSpeed)
                    xDiff = m_panSpeed;
                if (xDiff < -m_panSpeed)
                    xDiff = -m_panSpeed;
                if (yDiff > m_panSpeed)
                    yDiff = m_panSpeed;
                if (yDiff < -m_panSpeed)
                    yDiff = -m_panSpeed;
                View.Instance.X += xDiff * dt;
                View.Instance.Y += yDiff * dt;

                // The test uses the clamped offsets, which still works because 200 is below the
                // 450 clamp. Example: offsets of 150 and 80 hand control back to NORMAL following.
                if (Math.Abs(xDiff) < 200 && Math.Abs(yDiff) < 200)
                    m_cameraMode = CameraMode.NORMAL;
            }
        }

        public CameraMan.CameraMode TheMode
        {
            get { return m_cameraMode; }
            set { m_cameraMode = value; }
        }

        public void setPanTarget(Vector2 position)
        {
            m_panTarget = position;
        }
        
    }
}
