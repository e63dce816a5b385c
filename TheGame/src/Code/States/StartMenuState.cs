/*
 * Runs the title menu over a small live world. setup loads the logo, button and arrow textures
 * once, and enter resets the selection and, only for an empty creation string, rebuilds the
 * backdrop world with clouds. Each update advances the world and wind, makes the bloom exposure
 * flicker, moves the selection with Up and Down, and on B writes the chosen state name (or "QUIT")
 * to ChangeToThisState. It also keeps a wind cue playing. render stacks four buttons, making the
 * selected one wiggle between arrows, and exit stops the wind cue.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PerfectGameEngine;
using System.IO;
using BloomPostprocess;

namespace TheGame.Code.States
{
  /// <summary>
  /// This class represents the start menu, it extends all basic variables and methods 
  /// of state
  /// </summary>
  public class StartMenuState : State
  {
    /// <summary>
    /// The declaration order (0 to 3) matters: Up and Down step through it with -- and ++, and
    /// render matches it to button slots 0 to 3.
    /// </summary>
    protected enum MenuSelection
    {
      NEW_GAME,
      OPTIONS,
      CREDITS,
      QUIT
    }

    protected SpriteBatch m_spriteBatch;
    protected ContentManager m_contentManager;
    protected Texture2D m_newGameButton;
    protected Texture2D m_creditsButton;
    protected Texture2D m_optionsButton;
    protected Texture2D m_exitButton;
    protected Texture2D m_logo;
    protected Texture2D m_arrowUp;
    protected Texture2D m_arrowDown;
    protected Texture2D m_demo;
    protected MenuSelection m_menuSelection;
    /// <summary>
    /// Grows by dt * 15 on every render and feeds the sine that drives the wiggle; it is never
    /// reset.
    /// </summary>
    protected float m_wiggleTimer;
    protected bool m_userSaveExists;
    protected SoundBank m_soundBank;
    /// <summary>
    /// Null while no wind cue is held; update creates one and clears it when the cue stops.
    /// </summary>
    private Cue m_bgSound = null;

    /// <summary>
    /// Must run before render, which draws these textures without checking them.
    /// </summary>
    public void setup(SpriteBatch spriteBatch, ContentManager contentManager, SoundBank soundBank)
    {
      m_spriteBatch = spriteBatch;
      m_contentManager = contentManager;
      m_soundBank = soundBank;
      m_newGameButton = m_contentManager.Load<Texture2D>("MenuButtonNewGame");
      m_creditsButton = m_contentManager.Load<Texture2D>("MenuButtonCredits");
      m_optionsButton = m_contentManager.Load<Texture2D>("MenuButtonOptions");
      m_exitButton = m_contentManager.Load<Texture2D>("MenuButtonExit");
      m_logo = m_contentManager.Load<Texture2D>("Title");
      m_arrowUp = m_contentManager.Load<Texture2D>("MenuArrow");
      m_arrowDown = m_contentManager.Load<Texture2D>("MenuArrowDown");
      m_demo = m_contentManager.Load<Texture2D>("Demo");
    }

    /// <summary>
    /// Is called when changed to this state
    /// </summary>
    /// <param name="creationString">Here arguments can be given to the state</param>
    public override void enter(String creationString)
    {
      // Every entry starts with New Game highlighted.
      m_menuSelection = MenuSelection.NEW_GAME;

      World.Instance.Paused = false;

      // Only an empty creation string rebuilds the backdrop; any other value keeps the current
      // world.
      if (creationString == "")
      {
        World.Instance.reset();
        World.Instance.setBorders(0, View.Instance.Height, -300,  1200+600);
        View.Instance.X = 0;
        View.Instance.Y = 0;

        //add some clouds
        for (int i = 0; i < 7; i++)
        {
          // Seven clouds go anywhere across the width, in the lower half of the screen, since y
          // runs from Height/2 up to Height.
          GameEntityFactory.Instance.createCloud(
            (float)Helper.random.NextDouble() * View.Instance.Width,
            View.Instance.Height / 2 + (float)Helper.random.NextDouble() * View.Instance.Height / 2,
            Helper.random.Next(0,4));
        }
        // One fixed cloud of variant 3, 300 px in from the right edge and 100 px above the middle.
        GameEntityFactory.Instance.createCloud(
            View.Instance.Width-300,
            View.Instance.Height / 2 - 100,
            3);

        PerfectGameEngine.Wind.Instance.m_windMode = PerfectGameEngine.Wind.WindMode.NORMAL;
      }

      // Checked again on every entry, so a save file written since the last visit is seen.
      m_userSaveExists = System.IO.File.Exists("Saves/usersave.xml");
    }

    /// <summary>
    /// This method is called when this state is exited, after this the state gets deleted
    /// </summary>
    public override void exit()
    {
      // The wind cue stops with the menu; update starts a new one when the menu is shown again.
      if (m_bgSound != null)
      {
        m_bgSound.Stop(AudioStopOptions.Immediate);
        m_bgSound.Dispose();
        m_bgSound = null;
      }
    }

    public override void update(float dt)
    {
      World.Instance.update(dt);
      PerfectGameEngine.Wind.Instance.update(dt);

      // A coin flip each frame nudges the exposure up or down by dt * 1.5, so it wanders at
      // random.
      if (PerfectGameEngine.Helper.random.Next(0, 2) == 0)
      {
        BloomPostprocess.BloomComponent.Instance.exposureUp(dt * 1.5f);
      }
      else
      {
        BloomPostprocess.BloomComponent.Instance.exposureDown(dt * 1.5f);
      }

      // B confirms the current entry: it writes the full type name of the next state, or "QUIT",
      // and plays the click either way.
      if (PerfectGameEngine.InputManager.B.JustPressed)
      {
        if (m_menuSelection == MenuSelection.NEW_GAME)
        {
          ChangeToThisState = "TheGame.Code.States.StartLevelState";
        }
        else if (m_menuSelection == MenuSelection.CREDITS)
        {
          ChangeToThisState = "TheGame.Code.States.CreditsState";
        }
        else if (m_menuSelection == MenuSelection.OPTIONS)
        {
          ChangeToThisState = "TheGame.Code.States.OptionsState";
        }
        else if (m_menuSelection == MenuSelection.QUIT)
        {
          ChangeToThisState = "QUIT";
        }
        m_soundBank.PlayCue("MenuClick3");
      }

      if (PerfectGameEngine.InputManager.Up.JustPressed)
      {
          // Stepping above NEW_GAME gives -1, which the check clamps back to 0; the click plays
          // only when the selection really moved.
          m_menuSelection--;
          if (m_menuSelection < 0)
          {
            m_menuSelection = MenuSelection.NEW_GAME;
          }
          else
          {
            m_soundBank.PlayCue("MenuClick2");
          }
      }
      if (PerfectGameEngine.InputManager.Down.JustPressed)
      {
          // Clamps at QUIT in the same way, so the selection never wraps around.
          m_menuSelection++;
          if (m_menuSelection > MenuSelection.QUIT)
          {
            m_menuSelection = MenuSelection.QUIT;
          }
          else
          {
            m_soundBank.PlayCue("MenuClick2");
          }
      }

      // Starts a wind cue when none is held; once it has stopped, it is disposed and cleared so
      // that the next update starts a fresh one.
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
      //render the world
      World.Instance.render(dt, false);
      
      m_spriteBatch.Draw(m_logo, new Rectangle(20, 20, m_logo.Width, m_logo.Height),
        null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 0.5f);

      // The first button sits 400 px above the bottom, and each later one is placed below the one
      // before it.
      int startY = View.Instance.Height - 400;
      // The timer moves forward in render, so the speed of the wiggle follows how often render is
      // called.
      m_wiggleTimer += dt * 15;

      for (int i = 0; i < 4; i++ )
      {
        Texture2D buttonTexture = null;

        float wiggle = 0;
        bool isSelected = false;
        // Slot order is New Game, Options, Credits, Quit, the same as the enum.
        if ((m_menuSelection == MenuSelection.NEW_GAME && i == 0) ||
          (m_menuSelection == MenuSelection.OPTIONS && i == 1) ||
          (m_menuSelection == MenuSelection.CREDITS && i == 2) ||
          (m_menuSelection == MenuSelection.QUIT && i == 3))
        {
          // The selected button moves side to side by up to 4 px.
          wiggle = (float)System.Math.Sin(m_wiggleTimer) * 4;
          isSelected = true;
        }
        if (i == 0) buttonTexture = m_newGameButton;
        if (i == 1) buttonTexture = m_optionsButton;
        if (i == 2) buttonTexture = m_creditsButton;
        if (i == 3) buttonTexture = m_exitButton;
        
        int buttonY = startY;

        // Buttons are right-aligned 60 px from the edge, with the wiggle subtracted.
        int buttonX = View.Instance.Width - buttonTexture.Width - 60 - (int)wiggle;

        Color buttonColor = Color.White;
        if (isSelected)
        {
          // Adding the wiggle back cancels it, so the arrows stay still while the button moves:
          // with width 1280, a 200 px texture and a wiggle of 3, buttonX = 1017 and arrowX = 1017
          // + 100 - 40 + 3 = 1080.
          int arrowX = buttonX + buttonTexture.Width / 2 - 40 + (int)wiggle;
          Color arrowUpColor = Color.White;
          Color arrowDownColor = Color.White;
          // At the top entry the up arrow is drawn faint, and at the bottom entry the down arrow
          // is, matching the clamps in update.
          if (i == 0) arrowUpColor = new Color(new Vector4(0, 0, 0, 0.3f));
          m_spriteBatch.Draw(m_arrowUp, new Rectangle(arrowX, buttonY-20, m_arrowUp.Width, m_arrowUp.Height), arrowUpColor);
          if (i == 3) arrowDownColor = new Color(new Vector4(0, 0, 0, 0.3f));
          m_spriteBatch.Draw(m_arrowDown, new Rectangle(arrowX, buttonY + buttonTexture.Height, m_arrowDown.Width, m_arrowDown.Height), arrowDownColor);

        }
        else
        {
          // Unselected buttons are tinted black at 0.7 alpha.
          buttonColor = new Color(new Vector4(0, 0, 0, 0.7f));
        }

        m_spriteBatch.Draw(buttonTexture, new Rectangle(buttonX, buttonY, buttonTexture.Width, buttonTexture.Height),
        null, buttonColor, 0, new Vector2(0, 0), SpriteEffects.None, 0.6f);

        // The version label sits 25 px above the bottom-left corner.
        PerfectGameEngine.NormalTextWriter.Instance.drawString("v 1.0",
          new Vector2(3, PerfectGameEngine.View.Instance.Height - 25));

        // The next button goes below this one with a 30 px gap.
        startY += buttonTexture.Height + 30;
      }


    }
  }
}
