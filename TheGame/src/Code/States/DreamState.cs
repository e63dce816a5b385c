using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using PerfectGameEngine;

namespace TheGame.Code.States
{
    /// <summary>
    /// Entered through a Door from PlayState. The world waits (PlayState paused it) and is drawn
    /// under a drifting bloom with the wind sound; B goes back to the game as it was.
    /// </summary>
    public class DreamState : State
    {
        protected SpriteBatch m_spriteBatch;
        protected ContentManager m_contentManager;
        protected SoundBank m_soundBank;
        protected Cue m_bgSound = null;

        public DreamState()
        {
        }

        public void setup(SpriteBatch spriteBatch, ContentManager contentManager, SoundBank soundBank)
        {
            m_spriteBatch = spriteBatch;
            m_contentManager = contentManager;
            m_soundBank = soundBank;
        }

        public override void enter(string creationString)
        {
        }

        public override void exit()
        {
            // PlayState goes on with the world as it is.
            CreationString = "Don't reset";
        }

        public override void update(float dt)
        {
            Wind.Instance.update(dt);

            // The same coin flip on the exposure as the credits.
            if (Helper.random.Next(0, 2) == 0)
            {
                BloomPostprocess.BloomComponent.Instance.exposureUp(dt * 1.5f);
            }
            else
            {
                BloomPostprocess.BloomComponent.Instance.exposureDown(dt * 1.5f);
            }

            if (InputManager.B.JustPressed)
            {
                ChangeToThisState = "PreviousState";
                m_soundBank.PlayCue("MenuClick3");
            }

            // The wind cue is disposed once it stops and fetched again on the next frame, so it
            // loops.
            if (m_bgSound == null)
            {
                m_bgSound = m_soundBank.GetCue("Wind");
                m_bgSound.Play();
            }
            else if (m_bgSound.IsStopped)
            {
                m_bgSound.Dispose();
                m_bgSound = null;
            }
        }

        public override void render(float dt)
        {
            World.Instance.render(dt, false);
        }
    }
}
