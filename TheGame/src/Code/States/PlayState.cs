using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PerfectGameEngine;

namespace TheGame.Code.States
{
    /// <summary>
    /// The game itself: the world runs with the camera on the player, help signs show their
    /// pictures, and the sea rises while the water tap is on. It leads to the options (as a pause),
    /// the editors, the dream and the two endings.
    /// </summary>
    public class PlayState : State
    {
        protected SpriteBatch m_spriteBatch;
        protected ContentManager m_contentManager;
        protected SoundBank m_soundBank;
        protected Player m_player;
        protected HelpSign m_helpSign = null;
        protected Cue m_music = null;
        // Sea rise in world units per second while the tap runs.
        protected float m_seaRiseSpeed = 3f;
        protected float m_helpSignDistance = 300f;

        public PlayState()
        {
        }

        public void setup(SpriteBatch spriteBatch, ContentManager contentManager, SoundBank soundBank)
        {
            m_spriteBatch = spriteBatch;
            m_contentManager = contentManager;
            m_soundBank = soundBank;
        }

        /// <summary>
        /// "LevelJustStarted" (from StartLevelState) centres the view on the player; "Don't reset"
        /// (back from the options or the dream) and "" (from the editors) go on with the world as it
        /// is. The editor may have made a new player, so it is looked up every time.
        /// </summary>
        public override void enter(string creationString)
        {
            World.Instance.Paused = false;
            // StartLevelState sets the sea level after the world's reset has placed the water.
            World.Instance.changeWaterLevelPhysics();
            foreach (Entity e in World.Instance.getEnts("OtherObjects").getEnts())
            {
                if (e is Player)
                {
                    m_player = e as Player;
                }
            }
            View.Instance.Target = m_player;
            if (creationString == "LevelJustStarted")
            {
                View.Instance.resetCenterPoint();
                View.Instance.centerViewOnTarget();
            }
        }

        /// <summary>
        /// Leaves CreationString as update set it ("Pause", "Death", ...).
        /// </summary>
        public override void exit()
        {
        }

        public override void update(float dt)
        {
            World.Instance.update(dt);
            Wind.Instance.update(dt);
            CameraMan.Instance.update(dt);
            HelpManager.Instance.update(dt);

            // When the sign in reach changes, the picture shown slides away; the next one is shown
            // once it is gone, since show waits for that.
            MeasureData closestSign = World.Instance.findClosest("Signs", typeof(HelpSign), new Microsoft.Xna.Framework.Vector2(m_player.X, m_player.Y), null);
            HelpSign sign = null;
            if (closestSign.distance < m_helpSignDistance)
            {
                sign = closestSign.entity as HelpSign;
            }
            if (sign != m_helpSign)
            {
                HelpManager.Instance.hide();
                m_helpSign = sign;
            }
            if (sign != null)
            {
                HelpManager.Instance.show(sign.TheHelpImage);
            }

            // Positive y is down: the sea rises as its level decreases.
            if (WaterTap.On)
            {
                Sea.Instance.Level -= dt * m_seaRiseSpeed;
                World.Instance.changeWaterLevelPhysics();
            }

            // The music cue is played again whenever it ends, like the wind in the menus.
            if (World.Instance.MusicIsOn)
            {
                if (m_music == null)
                {
                    m_music = m_soundBank.GetCue("Music");
                    m_music.Play();
                }
                else if (m_music.IsStopped)
                {
                    m_music.Dispose();
                    m_music = null;
                }
            }
            else if (m_music != null)
            {
                m_music.Stop(AudioStopOptions.Immediate);
                m_music.Dispose();
                m_music = null;
            }

            KeyboardState keyboardState = Keyboard.GetState();
            if (InputManager.MenuKey.JustPressed)
            {
                // The options draw nothing of the world, so it waits paused until they return.
                World.Instance.Paused = true;
                ChangeToThisState = "TheGame.Code.States.OptionsState";
                CreationString = "Pause";
            }
            else if (keyboardState.IsKeyDown(Keys.F2))
            {
                ChangeToThisState = "TheGame.Code.States.GroundEditState";
            }
            else if (keyboardState.IsKeyDown(Keys.F3))
            {
                ChangeToThisState = "TheGame.Code.States.EntityEditState";
            }
            else if (m_player.Dead)
            {
                ChangeToThisState = "TheGame.Code.States.TheEndState";
                CreationString = "Death";
            }
            else if (m_player.EnteredDoor is FinalDoor)
            {
                m_player.EnteredDoor = null;
                ChangeToThisState = "TheGame.Code.States.TheEndState";
                CreationString = "Secret";
            }
            else if (m_player.EnteredDoor is Door)
            {
                m_player.EnteredDoor = null;
                World.Instance.Paused = true;
                ChangeToThisState = "TheGame.Code.States.DreamState";
            }
        }

        public override void render(float dt)
        {
            World.Instance.render(dt, false);
            Sea.Instance.render(dt);
            HelpManager.Instance.render(dt);
        }
    }
}
