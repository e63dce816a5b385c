/*
 * Runs an options menu. A list of MenuChoice objects each change one setting when activated or
 * nudged left and right. A State moves a cursor through that list from input, calls the selected
 * choice, and draws every label. setup must run once before the state is updated, because it fills
 * the list and stores the sound bank that update plays cues from. Dividers are labels only, and
 * the cursor steps over them. When the menu is entered with "Pause", the world behind it is
 * neither updated nor rendered.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using BloomPostprocess;
using PerfectGameEngine;
using Physics2DDotNet.Solvers;

namespace TheGame.Code.States
{
    /// <summary>
    /// Base choice: a label plus three hooks that do nothing unless overridden. A plain MenuChoice
    /// serves as the return row, which OptionsState handles itself by its index.
    /// </summary>
    public class MenuChoice
    {
        protected string m_name;

        public MenuChoice(string name)
        {
            m_name = name;
        }

        public string getName()
        {
            return m_name;
        }

        public virtual void executeCommand(){}
        public virtual void left(){}
        public virtual void right(){}
    }

    /// <summary>
    /// A row the cursor skips. Its name is drawn as a heading, or as a blank row when empty.
    /// </summary>
    public class MenuChoiceDivider : MenuChoice
    {
        public MenuChoiceDivider(string name) : base(name){}
    }

    public class MenuChoiceToggleFullscreen : MenuChoice
    {
        public MenuChoiceToggleFullscreen(string name) : base(name) { }

        public override void executeCommand()
        {
            PerfectGame.TheGraphicsDeviceManager.ToggleFullScreen();
        }
    }

    public class MenuChoiceSetScreenRes : MenuChoice
    {
        private int m_width;
        private int m_height;

        public MenuChoiceSetScreenRes(int width, int height) : base("")
        {
            m_width = width;
            m_height = height;
            // The label is built after base(""). For example, 1280 and 720 give "Set resolution to
            // 1280 x 720".
            m_name = "Set resolution to " + width + " x " + height;
        }

        public override void executeCommand()
        {
            PerfectGame.TheGraphicsDeviceManager.PreferredBackBufferWidth = m_width;
            PerfectGame.TheGraphicsDeviceManager.PreferredBackBufferHeight = m_height;
            PerfectGame.TheGraphicsDeviceManager.ApplyChanges();
            // ApplyChanges commits the two preferred sizes to the device. The view is then resized
            // to match, so View.Instance.Width and Height, which OptionsState uses for its layout,
            // follow the new resolution.
            View.Instance.setSize(m_width, m_height);
        }
    }

    public class MenuChoiceToggleMusic : MenuChoice
    {
        /// <summary>
        /// The label reads World.Instance.MusicIsOn at construction, so the world must exist when
        /// setup builds this choice. After that the label is refreshed only when this choice flips
        /// the flag.
        /// </summary>
        public MenuChoiceToggleMusic() : base("")
        {
            refreshName();
        }

        private void refreshName()
        {
            if (World.Instance.MusicIsOn)
            {
                m_name = "Toggle music on/off (currently on)";
            }
            else
            {
                m_name = "Toggle music on/off (currently off)";
            }
        }

        public override void executeCommand()
        {
            World.Instance.MusicIsOn = !World.Instance.MusicIsOn;
            refreshName();
        }
    }

    public class MenuChoiceSetVolume : MenuChoice
    {
        /// <summary>
        /// Starts at 0.8, shown as "Volume: 80". The constructor sets no volume, so this value
        /// reaches the audio only once left or right is called.
        /// </summary>
        private float m_volume = 0.8f;

        public MenuChoiceSetVolume() : base("")
        {
            RefreshName();
        }

        private void RefreshName()
        {
            // The cast truncates toward zero, so the label shows whole percent.
            m_name = "Volume: " + (int)(m_volume * 100);
        }

        /// <summary>
        /// Called every frame the left key is held, so the volume drops 0.01 per frame; from 0.8 it
        /// reaches 0 after about 80 frames. The value is clamped at 0 and then pushed alike to
        /// background noise, music and sound effects.
        /// </summary>
        public override void left()
        {
            m_volume -= 0.01f;
            if (m_volume < 0f)
            {
                m_volume = 0f;
            }
            World.Instance.m_bgNoise.SetVolume(m_volume);
            World.Instance.m_music.SetVolume(m_volume);
            World.Instance.m_soundEffects.SetVolume(m_volume);
            RefreshName();
        }

        /// <summary>
        /// Mirror of left: rises 0.01 per held frame and is clamped at 1.
        /// </summary>
        public override void right()
        {
            m_volume += 0.01f;
            if (m_volume > 1f)
            {
                m_volume = 1f;
            }
            World.Instance.m_bgNoise.SetVolume(m_volume);
            World.Instance.m_music.SetVolume(m_volume);
            World.Instance.m_soundEffects.SetVolume(m_volume);
            RefreshName();
        }
    }

    public class MenuChoiceToggleVsync : MenuChoice
    {
        public MenuChoiceToggleVsync() : base("")
        {
            refreshName();
        }

        private void refreshName()
        {
            // The label mirrors the device manager's vsync flag, read at construction and after
            // each toggle.
            if (PerfectGame.TheGraphicsDeviceManager.SynchronizeWithVerticalRetrace)
            {
                m_name = "Toggle vertical sync on/off (currently on)";
            }
            else
            {
                m_name = "Toggle vertical sync on/off (currently off)";
            }
        }

        public override void executeCommand()
        {
            PerfectGame.TheGraphicsDeviceManager.SynchronizeWithVerticalRetrace = !PerfectGame.TheGraphicsDeviceManager.SynchronizeWithVerticalRetrace;
            refreshName();
        }
    }

    public class OptionsState : State
    {
        protected SpriteBatch m_spriteBatch;
        protected ContentManager m_contentManager;
        protected SoundBank m_soundBank;
        /// <summary>
        /// Index into m_menuChoices. With the list built by setup, update keeps it off dividers and
        /// within 0 to Count - 1.
        /// </summary>
        protected int m_currentChoice = 0;
        /// <summary>
        /// Phase of the sine wiggle of the selected row. It advances only while update draws that
        /// row.
        /// </summary>
        protected float m_wiggleTimer = 0;
        protected List<MenuChoice> m_menuChoices = new List<MenuChoice>();
        /// <summary>
        /// Set by enter. True when the menu was opened with "Pause", which leaves the world frozen
        /// behind it.
        /// </summary>
        protected bool m_paused = false;

        /// <summary>
        /// Each call appends all 19 rows again. The layout (0 return, 1-2 dividers, 3-14 screen
        /// rows, 15-16 dividers, 17-18 sound rows) holds only after a single call.
        /// </summary>
        public void setup(SpriteBatch spriteBatch, ContentManager contentManager, SoundBank soundBank)
        {
            m_spriteBatch = spriteBatch;
            m_contentManager = contentManager;
            m_soundBank = soundBank;

            // Must stay at index 0, because update treats index 0 as the way back instead of
            // calling its executeCommand.
            m_menuChoices.Add(new MenuChoice("Return to previous menu"));
            m_menuChoices.Add(new MenuChoiceDivider(""));

            m_menuChoices.Add(new MenuChoiceDivider("   - Screen settings -"));
            m_menuChoices.Add(new MenuChoiceToggleFullscreen("Toggle fullscreen mode on/off"));
            m_menuChoices.Add(new MenuChoiceToggleVsync());
            m_menuChoices.Add(new MenuChoiceSetScreenRes(1024, 768));
            m_menuChoices.Add(new MenuChoiceSetScreenRes(1152, 864));
            m_menuChoices.Add(new MenuChoiceSetScreenRes(1280, 720));
            m_menuChoices.Add(new MenuChoiceSetScreenRes(1280, 768));
            m_menuChoices.Add(new MenuChoiceSetScreenRes(1280, 800));
            m_menuChoices.Add(new MenuChoiceSetScreenRes(1280, 1024));
            m_menuChoices.Add(new MenuChoiceSetScreenRes(1440, 900));
            m_menuChoices.Add(new MenuChoiceSetScreenRes(1440, 1050));
            m_menuChoices.Add(new MenuChoiceSetScreenRes(1680, 1050));
            m_menuChoices.Add(new MenuChoiceSetScreenRes(1680, 1200));

            m_menuChoices.Add(new MenuChoiceDivider(""));
            m_menuChoices.Add(new MenuChoiceDivider("   - Sound settings -"));
            m_menuChoices.Add(new MenuChoiceToggleMusic());
            m_menuChoices.Add(new MenuChoiceSetVolume());
        }

        public override void enter(string creationString)
        {
            // Any other creation string, including null, clears m_paused.
            if (creationString == "Pause")
            {
                m_paused = true;
            }
            else
            {
                m_paused = false;
            }
        }

        public override void exit()
        {
            // Set on every exit, whichever way the menu was left.
            CreationString = "Don't reset";
        }

        public override void update(float dt)
        {
            // Lowers bloom exposure each frame the menu runs, scaled by dt.
            BloomComponent.Instance.exposureDown(dt * 1.5f);
            // Activate: index 0 leaves the menu and any other row runs its command. The click cue
            // plays either way.
            if (InputManager.B.JustPressed)
            {
                if (m_currentChoice == 0)
                {
                    ChangeToThisState = "PreviousState";
                }
                else
                {
                    m_menuChoices[m_currentChoice].executeCommand();
                }
                m_soundBank.PlayCue("MenuClick3");
            }

            if (InputManager.Up.JustPressed)
            {
                // At the top the cursor stays put and a bump cue plays instead.
                if (m_currentChoice > 0)
                {
                    m_currentChoice--;
                }
                else
                {
                    m_soundBank.PlayCue("MenuClick2");
                }
                // Steps over up to three dividers in a row. Example: up from 3 (fullscreen) goes
                // to 2, a divider, then 1, also a divider, then 0, the return row, where the loop
                // stops changing it.
                for (int i = 0; i < 3; i++)
                {
                    if (m_menuChoices[m_currentChoice] is MenuChoiceDivider)
                    {
                        m_currentChoice--;
                    }
                }
            }
            if (InputManager.Down.JustPressed)
            {
                if (m_currentChoice < m_menuChoices.Count - 1)
                {
                    m_currentChoice++;
                }
                else
                {
                    m_soundBank.PlayCue("MenuClick2");
                }
                // Down from 0 passes dividers 1 and 2 and lands on 3. Down from 14 passes 15 and
                // 16 and lands on 17.
                for (int i = 0; i < 3; i++)
                {
                    if (m_menuChoices[m_currentChoice] is MenuChoiceDivider)
                    {
                        m_currentChoice++;
                    }
                }
            }

            // IsDown, not JustPressed: a held key calls left or right every frame, which is what
            // makes the volume slide.
            if (InputManager.Left.IsDown)
            {
                m_menuChoices[m_currentChoice].left();
            }

            if (InputManager.Right.IsDown)
            {
                m_menuChoices[m_currentChoice].right();
            }

            // The menu key leaves from any row, just like activating index 0.
            if (InputManager.MenuKey.JustPressed)
            {
                ChangeToThisState = "PreviousState";
                m_soundBank.PlayCue("MenuClick3");
            }

            // Labels are drawn from update, at x = Width/2 - 150 and y = Height/2 - 250 + 23 per
            // row. At 1024 x 768, row 0 sits at (362, 134) and row 18 at y = 548. The selected
            // row's x swings by up to 4 pixels as its timer grows by 10 per second.
            for (int i = 0; i < m_menuChoices.Count; i++)
            {
                float x = View.Instance.Width / 2 - 150;
                if (i == m_currentChoice)
                {
                    m_wiggleTimer += dt * 10;
                    x += (float)Math.Sin(m_wiggleTimer) * 4;
                }

                NormalTextWriter.Instance.drawString(m_menuChoices[i].getName(), 
                    new Vector2(x, View.Instance.Height / 2 - 250 + (i * 23)));
            }

            // When not paused, the world keeps simulating behind the menu.
            if (!m_paused)
            {    
                World.Instance.update(dt);
            }
        }

        public override void render(float dt)
        {
            if (!m_paused)
            {
                World.Instance.render(dt, false);
            }
        }
    }
}
