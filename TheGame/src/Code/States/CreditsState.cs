using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PerfectGameEngine;
using BloomPostprocess;

namespace TheGame.Code.States
{
  /// <summary>
  /// This class represents the credits screen, it extends all basic variables and methods 
  /// of state
  /// </summary>
  public class CreditsState : State
  {
    protected SpriteBatch m_spriteBatch;
    protected ContentManager m_contentManager;
    protected SoundBank m_soundBank;
    protected Texture2D m_creditsTexture;

    protected Cue m_bgSound = null;

    public void setup(SpriteBatch spriteBatch, ContentManager contentManager, SoundBank soundBank)
    {
      m_spriteBatch = spriteBatch;
      m_contentManager = contentManager;
      m_soundBank = soundBank;
      m_creditsTexture = m_contentManager.Load<Texture2D>("Credits");
    }

    /// <summary>
    /// Is called when changed to this state
    /// </summary>
    /// <param name="creationString">Here arguments can be given to the state</param>
    public override void enter(String creationString)
    {

    }

    /// <summary>
    /// This method is called when this state is exited, after this the state gets deleted
    /// </summary>
    public override void exit()
    {
      // A non-empty string. StartMenuState.enter skips its world reset for any non-empty string,
      // so the sky carries over.
      this.CreationString = "Don't reset";
      // The wind cue stops with the screen; update starts a new one when it is shown again.
      if (m_bgSound != null)
      {
        m_bgSound.Stop(AudioStopOptions.Immediate);
        m_bgSound.Dispose();
        m_bgSound = null;
      }
    }

    public override void update(float dt)
    {
      PerfectGameEngine.World.Instance.update(dt);
      PerfectGameEngine.Wind.Instance.update(dt);

      // Same random exposure flicker as the start menu.
      if (PerfectGameEngine.Helper.random.Next(0, 2) == 0)
      {
        BloomPostprocess.BloomComponent.Instance.exposureUp(dt * 1.5f);
      }
      else
      {
        BloomPostprocess.BloomComponent.Instance.exposureDown(dt * 1.5f);
      }

      // Either the B button or the menu key returns to the start menu.
      if (PerfectGameEngine.InputManager.B.JustPressed
        || PerfectGameEngine.InputManager.MenuKey.JustPressed)
      {
        ChangeToThisState = "TheGame.Code.States.StartMenuState";
        m_soundBank.PlayCue("MenuClick3");
      }

      // The wind cue is disposed once it stops and recreated on the next frame, so it loops.
      if (m_bgSound == null)
      {
        m_bgSound = m_soundBank.GetCue("Wind");
        m_bgSound.Play();
      }
      else
      {
        if (m_bgSound.IsStopped)
        {
          m_bgSound.Dispose();
          m_bgSound = null;
        }
      }
    }

    public override void render(float dt)
    {
      World.Instance.render(dt, false);

      float x, y;
      // While H, E and R are all held, a grid of "<3" strings replaces the credits.
      if (Keyboard.GetState().IsKeyDown(Keys.H))
      {
        if (Keyboard.GetState().IsKeyDown(Keys.E))
        {
          if (Keyboard.GetState().IsKeyDown(Keys.R))
          {
            // The grid starts at 5 px and steps 40 px across and 30 px down. Each string is
            // jittered by up to 3 px.
            for (x = 5; x < View.Instance.Width; x += 40)
            {
              for (y = 5; y < View.Instance.Height; y += 30)
              {
                PerfectGameEngine.NormalTextWriter.Instance.drawString("<3",
                  new Vector2(x + (float)Helper.random.NextDouble() * 3, y + (float)Helper.random.NextDouble() * 3));
              }
            }
            // Returning here skips drawing the credits image.
            return;
          }
        }
      }

      // The credits texture is drawn centred on the screen.
      m_spriteBatch.Draw(m_creditsTexture, new Rectangle(
                    View.Instance.Width / 2 - m_creditsTexture.Width / 2,
              View.Instance.Height / 2 - m_creditsTexture.Height / 2,
                  m_creditsTexture.Width, m_creditsTexture.Height), Color.White);
    }
  }
}
