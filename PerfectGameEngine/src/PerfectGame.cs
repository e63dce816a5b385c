using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Physics2DDotNet;
using Physics2DDotNet.Detectors;
using Physics2DDotNet.Solvers;


namespace PerfectGameEngine
{
    /// <summary>
    /// Base game loop that owns graphics, audio, physics and the current state. Subclasses fill
    /// m_states and set m_state before the first Update, because that call enters m_state without a
    /// null check.
    /// </summary>
    public class PerfectGame : Microsoft.Xna.Framework.Game
    {
        #region Fields

        /// <summary>
        /// State names come from ToString() and are matched against ChangeToThisState, so two
        /// states with the same ToString() leave the later one unreachable.
        /// </summary>
        protected List<State> m_states = new List<State>(); // A list of all the creatable states in the game.

        protected AudioEngine m_audioEngine = null;
        protected WaveBank m_waveBank = null;
        protected SoundBank m_soundBank = null;

        /// <summary>
        /// Static so TheGraphicsDeviceManager works without an instance; each new PerfectGame
        /// overwrites it.
        /// </summary>
        protected static GraphicsDeviceManager m_graphicsDeviceManager = null; // Graphics device manager contains the graphics device and presentation paramaters.
        protected SpriteBatch m_spriteBatch = null;    // All the graphics goes through this one. It should be created at content load.

        protected PhysicsEngine m_physicsEngine = null;       // Contains all the bodies and does all collision testing. 
        protected PhysicsTimer m_physicsTimer = null;         // This timer raises the physics update event every (1/physicsFramerate) seconds.
        protected State m_state = null;                       // The current state.

        protected int m_fps = 0;                                
        protected int m_ups = 0;
        protected int m_gps = 0;
        public static bool m_showStats = false;						  // Whether the current fps, number of entities etc are to be shown.

        private System.Diagnostics.Stopwatch m_latestRealTime = new System.Diagnostics.Stopwatch(); // This is used for the calculation of trueDt.
        /// <summary>
        /// Milliseconds between the last two Update calls, despite being a double set from a float
        /// literal; 0 until the second Update.
        /// </summary>
        private static double m_trueDt = 0.0f;                // The true time since the last frame.
        protected bool m_firstStep = true;                    // Whether this is the first time the step function is called.

        /// <summary>
        /// Empty until the first state change, so "PreviousState" requested before then looks up a
        /// state named "" and throws.
        /// </summary>
        protected string m_previousState = "";                // What the last state was. This is used for the PreviousState feature of ChangeState.
        /// <summary>
        /// 60 gives a fixed step of (int)(1000 / 60) = 16 ms, so the real target runs at about 62.5
        /// Hz while states are still told dt = 1/60.
        /// </summary>
        protected float m_targetFps = 60;                     // The ideal fps for this game.
        protected float m_trueUps = 0;                        // The true Updates per second.

        protected int m_fpsCounter = 0;                       // Counts the number of fps during one second.
        protected int m_upsCounter = 0;                       // Counts the number of updates during one second.
        protected int m_gpsCounter = 0;                       // Counts the number of calls to Draw during one second.
        /// <summary>
        /// Milliseconds accumulated while stats are shown; counters are published once it passes
        /// 1000.
        /// </summary>
        protected int m_fpsTimer = 0;                         // Elapsed time. When it is above one second, the counters are calculated.

        protected SpriteFont m_debugFont = null;              // A simple debug font.
        protected SpriteFont m_normalFont = null;             // The normal font.

        protected bool m_fPressed = false;
        protected Color m_bgColor = Color.WhiteSmoke;                    // The background color.

        private Texture2D m_skyTexture = null;             // The background texture
        private Texture2D m_borderTexture = null;          // The texture for the border that is around the game.

        protected bool m_f4pressed = false;

        #endregion

        #region Properties

        public static double TrueDt
        {
            get
            {
                return m_trueDt;
            }
            set
            {
                m_trueDt = value;
            }
        }

        public static GraphicsDeviceManager TheGraphicsDeviceManager
        {
            get
            {
                return m_graphicsDeviceManager;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Only preferences are stored here; they take effect when the device is created later by
        /// the framework.
        /// </summary>
        protected PerfectGame(int screenWidth, int screenHeight, bool fullscreen, bool useVSync)
        {
            m_graphicsDeviceManager = new GraphicsDeviceManager(this);
            m_graphicsDeviceManager.PreferredBackBufferWidth = screenWidth;
            m_graphicsDeviceManager.PreferredBackBufferHeight = screenHeight;

            m_graphicsDeviceManager.PreferMultiSampling = false;
            m_graphicsDeviceManager.SynchronizeWithVerticalRetrace = useVSync;
            m_graphicsDeviceManager.IsFullScreen = fullscreen;

            Content.RootDirectory = "Content";
        }

        #endregion

        #region Initialize

        protected override void Initialize()
        {
            // Create the audio engine, wave bank and sound bank.
            m_audioEngine = new AudioEngine("Content/LandetSfx.xgs");
            m_waveBank = new WaveBank(m_audioEngine, "Content/Wave Bank.xwb");
            m_soundBank = new SoundBank(m_audioEngine, "Content/Sound Bank.xsb");

            
            // The frame rate used for the physics timer.
            float idealFrameRate = 60.0f;

            // Setup the physicsEngine with an update rate of 60 Hz.
            m_physicsEngine = new PhysicsEngine();
            m_physicsEngine.BroadPhase = new SelectiveSweepDetector();
            m_physicsEngine.Solver = new SequentialImpulsesSolver();
            // The timer calls physicsUpdate every 1/60 s independently of Update, so physics rate
            // and frame rate are counted separately.
            m_physicsTimer = new PhysicsTimer(new PhysicsCallback(physicsUpdate), 1.0f / idealFrameRate);

            // If this line is not here, no collisions will take place. This is because it is in their constructor
            // that you set your custom settings. This way, you can have a custom setting. This is this special setting.
            CollisionGroups.setup();

            // The GroundFactory and World objects are singletons
            // that are used to load levels in xml files, save ground from GroundPainter
            // and much more. Take a look at those files.
            GroundFactory.Instance.setPhysicsEngine(m_physicsEngine);
            World.Instance.setPhysicsEngine(m_physicsEngine, m_physicsTimer);
            // Level bounds in world units, from -2000 to 2000 on both axes.
            World.Instance.setBorders(-2000, 2000, -2000, 2000);
            World.Instance.setAudioEngine(m_audioEngine);
            // Singletons get the physics engine and audio before reset, since reset works on them.
            World.Instance.reset();

            // Set a custom size of the View object that is used for camera effects and scrolling.
            View.Instance.setSize(m_graphicsDeviceManager.PreferredBackBufferWidth, m_graphicsDeviceManager.PreferredBackBufferHeight);

            // Settings.
            this.IsMouseVisible = false;
            this.IsFixedTimeStep = true;
            // The integer cast truncates, for example 1000 / 60 gives 16 ms.
            this.TargetElapsedTime = new TimeSpan(0,0,0,0,(int)(1000.0f / m_targetFps));

            base.Initialize();
        }

        #endregion

        #region Load & Unload Content

        protected override void LoadContent()
        {
            // Create the single spritBatch object, graphicsDevices is needed by GroundFactory and GroundPainter.
            // The spriteBatch is created here since it is required to be done after the graphicsDevice is initialized which doesn't
            // seem to be until this method.
            m_spriteBatch = new SpriteBatch(GraphicsDevice);
            GroundFactory.Instance.setGraphicsDevices(m_spriteBatch, Content);
            GroundPainter.Instance.setGraphicsDevices(m_spriteBatch, Content);
            GroundPainter.Instance.setGraphicsContent();

            // Load sprite fonts
            m_debugFont = Content.Load<SpriteFont>("Arial");
            m_normalFont = Content.Load<SpriteFont>("HandageFont");

            // Font Classes
            DebugTextWriter.Instance.setGraphics(m_spriteBatch, m_debugFont);
            NormalTextWriter.Instance.setGraphics(m_spriteBatch, m_normalFont);

            // Load sea sprite
            Sea.Instance.setGraphicsDevices(m_spriteBatch, Content);
            Sea.Instance.setGraphicsContent();

            // Load background and border textures.
            m_skyTexture = Content.Load<Texture2D>("Sky0");
            m_borderTexture = Content.Load<Texture2D>("Border");
        }

        protected override void UnloadContent()
        {
            // Entities are removed through World before the engine is cleared, so World does not
            // keep bodies that the engine has dropped.
            World.Instance.reset();  // Remove bodies from the physics engine.
            m_physicsEngine.Clear();
            m_audioEngine.Dispose();
            m_waveBank.Dispose();
            m_soundBank.Dispose();
            m_spriteBatch.Dispose();
            Content.Dispose();  // Unload all content.
        }

        #endregion

        #region Update and Physics Update

        /// <summary>
        /// Text writers are flushed at the start of Update and rendered in Draw, so text queued
        /// during this Update is what gets drawn in the next Draw.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            // Flush text from TextWriters from last frame.
            NormalTextWriter.Instance.flush();
            DebugTextWriter.Instance.flush();

            // Update audio engine, essential to do each frame.
            m_audioEngine.Update();

            // Calculate trueDt.
            if (m_latestRealTime.IsRunning)
                m_trueDt = m_latestRealTime.Elapsed.TotalMilliseconds;
            m_latestRealTime.Restart();

            // When NumPad1 turns updates off, states, input and the state machine freeze, but the
            // stats overlay and the NumPad toggles still run so updates can be turned back on.
            if (m_updateOn)
            {
                // Check if it's the first time Update() has been called. If it is, enter the starting state.
                if (m_firstStep)
                {
                    // The starting state is entered with an empty creation string.
                    m_state.enter("");
                    m_firstStep = false;
                }


                // Update InputManager and the View.
                InputManager.Instance.update();
                View.Instance.update(1.0f / m_targetFps);

                // Smart stuff, pay attention for a while.
                m_state.update(1.0f / m_targetFps);

                // Is a state change required?
                if (m_state.ChangeToThisState != "")
                {

                    // Call the states exit method.
                    m_state.exit();

                    // If the state needs to come back to the previus state, put the name of it in the ChangeToThisState string variable.
                    if (m_state.ChangeToThisState == "PreviousState")
                    {
                        m_state.ChangeToThisState = m_previousState;
                    }

                    // Store the current state.
                    m_previousState = m_state.ToString();

                    // Store so it can be passed along to the next state.
                    string creationString = m_state.CreationString;
                    // The creation string is cleared on the old state so it is not passed again if
                    // that state is re-entered.
                    m_state.CreationString = "";

                    // Find the next state.
                    bool stateFound = false;
                    foreach (State state in m_states)
                    {
                        // Is this the one?
                        if (m_state.ChangeToThisState == state.ToString())
                        {
                            // The request flag is cleared on the outgoing state before switching,
                            // so it does not trigger again when that state returns.
                            m_state.ChangeToThisState = "";
                            m_state = state;
                            stateFound = true;
                            break;
                        }
                    }

                    // If the state hasn't been found and it isn't "QUIT" we have a problem.
                    if (stateFound == false && m_state.ChangeToThisState != "QUIT")
                    {
                        throw new Exception("Can't find state " + m_state.ChangeToThisState + "!");
                    }

                    //Enter the new state; on "QUIT" no state was found and none is entered.
                    if (stateFound)
                        m_state.enter(creationString);

                    // If the new state is quit, close the game.
                    if (m_state.ChangeToThisState == "QUIT")
                        this.Exit();
                }

                // Edge detection so that holding F4 toggles fullscreen only once.
                if (Keyboard.GetState().IsKeyDown(Keys.F4) && !m_f4pressed)
                {
                    m_f4pressed = true;
                    m_graphicsDeviceManager.ToggleFullScreen();
                }
                if (Keyboard.GetState().IsKeyUp(Keys.F4))
                    m_f4pressed = false;

        
                if (Keyboard.GetState().IsKeyDown(Keys.LeftControl))
                {
                    // Ctrl+F toggles stats. The latch is released only when F is released, so
                    // releasing Ctrl first does not re-toggle.
                    if (Keyboard.GetState().IsKeyDown(Keys.F) && !m_fPressed)
                    {
                        m_showStats = !m_showStats;
                        m_fPressed = true;

                    }
                }
                if (Keyboard.GetState().IsKeyUp(Keys.F))
                    m_fPressed = false;

                base.Update(gameTime);
            }
            #region Show Debug Info

            // This is a little debug code that is used a lot during development. It just shows many uselul things. 
            // If you want to use it sometime, look at code to se how to  use it.
            if (m_showStats)
            {
                m_fpsCounter++;


                string isRunningSlowlyText = "";
                // A zero elapsed game time would divide by zero below and add nothing to the
                // timer.
                if (gameTime.ElapsedGameTime.Milliseconds != 0)
                {
                    if (gameTime.IsRunningSlowly)
                        isRunningSlowlyText = " (slow)";

                    m_fpsTimer += gameTime.ElapsedGameTime.Milliseconds;
                    // Counters are published only while stats are shown. The window is a little
                    // over one second, so values can read slightly high.
                    if (m_fpsTimer > 1000)
                    {
                        m_fps = m_fpsCounter;
                        m_fpsCounter = 0;

                        m_ups = m_upsCounter;
                        m_upsCounter = 0;

                        m_gps = m_gpsCounter;
                        m_gpsCounter = 0;

                        m_fpsTimer = 0;
                    }
                }

                float realFps = 0;
                if (gameTime.ElapsedGameTime.Milliseconds != 0)
                {
                    // Integer division, for example 1000 / 16 = 62, so fractions are lost.
                    realFps = 1000 / gameTime.ElapsedGameTime.Milliseconds;
                }

                string statsText = " State: " + m_state.ToString() +
                            "\n Nr of entities: " + World.Instance.getNrOfEntities() +
                            "\n Nr of nodes: " + World.Instance.getNrOfGroundNodes() +
                            "\n Nr of lines: " + World.Instance.getNrOfGroundLines() +
                            "\n Nr of bodies: " + m_physicsEngine.Bodies.Count +

                            "\n Fps: " + m_fps + isRunningSlowlyText +
                            "\n Gps: " + m_gps +
                            "\n PhysicsUps: " + m_ups +
                            "\n True dt: " + m_trueDt +
                            "\n Game time fps: " + realFps +
                            " \n View X: " + (int)View.Instance.X +
                            "\n View Y: " + (int)View.Instance.Y +
                            "\n Update on: " + m_updateOn +
                            "\n Physics on: " + m_physicsOn +
                            "\n Render on: " + m_renderOn +
                            "\n";
                DebugTextWriter.Instance.drawString(statsText, new Vector2(20, 20));
            }

            this.IsMouseVisible = m_showStats;

            // One shared latch: only the first key in NumPad1, 2, 3 order is handled per press,
            // and all three must be released before any toggles again.
            if (Keyboard.GetState().IsKeyDown(Keys.NumPad1) && !m_onOffKeysPressed)
            {
                m_updateOn = !m_updateOn;
                m_onOffKeysPressed = true;
            }
            else if (Keyboard.GetState().IsKeyDown(Keys.NumPad2) && !m_onOffKeysPressed)
            {
                m_physicsOn = !m_physicsOn;
                m_onOffKeysPressed = true;
            }
            else if (Keyboard.GetState().IsKeyDown(Keys.NumPad3) && !m_onOffKeysPressed)
            {
                m_renderOn = !m_renderOn;
                m_onOffKeysPressed = true;
            }

            if (Keyboard.GetState().IsKeyUp(Keys.NumPad1) && Keyboard.GetState().IsKeyUp(Keys.NumPad2) && Keyboard.GetState().IsKeyUp(Keys.NumPad3))
                    m_onOffKeysPressed = false;

            #endregion
        }

        private bool m_onOffKeysPressed = false;
        private bool m_updateOn = true;
        private bool m_renderOn = true;
        private bool m_physicsOn = true;

        /// <summary>
        /// Runs from the physics timer, not from Update. Both dts are capped at 0.06 s so a long
        /// stall cannot send bodies through each other in one step.
        /// </summary>
        protected void physicsUpdate(float dt, float trueDt)
        {
            if(m_physicsOn)
            {
                // Otherwise the physics engine will not work very well. 
                if (dt > 0.06f)
                {
                    dt = 0.06f;
                }
                if (trueDt > 0.06f)
                {
                    trueDt = 0.06f;
                }

                m_physicsEngine.Update(dt, trueDt);

                m_upsCounter++;
            }

            // Uses the capped trueDt when physics is on, so this never drops below about 16.7 (1 /
            // 0.06). With trueDt at 0 it gives infinity.
            m_trueUps = (1.0f / trueDt);
        }

        #endregion

        #region Draw

        /// <summary>
        /// Everything is drawn in one deferred SpriteBatch, including state rendering and both text
        /// writers, so they must not call Begin or End themselves.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            m_graphicsDeviceManager.GraphicsDevice.Clear(m_bgColor);
            
            // Start renderings.
            m_spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);


            //draw the background.
            if (m_renderOn)
            {
                // Only the millisecond part is used, so a frame of a second or more wraps; the
                // 0.06 cap bounds it anyway.
                float dt = gameTime.ElapsedGameTime.Milliseconds / 1000.0f;
                if (dt > 0.06f)
                {
                    dt = 0.06f;
                }
                m_spriteBatch.Draw(m_skyTexture, new Rectangle(0, 0, View.Instance.Width, View.Instance.Height), null, Color.White, 0.0f, new Vector2(0, 0), SpriteEffects.None, 0.0f);
                // Let the state draw.
                m_state.render(dt);
                // Finally the border at depth 1, that means in front of the other stuff.
                m_spriteBatch.Draw(m_borderTexture, new Rectangle(0, 0, View.Instance.Width, View.Instance.Height), null, Color.White, 0.0f, new Vector2(0, 0), SpriteEffects.None, 1.0f);
            }
            // Write out debug text if the stats are shown.
            if (m_showStats)
            {
                DebugTextWriter.Instance.render();
            }

            // Write out text from the normal bitmap font.
            NormalTextWriter.Instance.render();
            m_spriteBatch.End();

            // Not entirely necessary.
            base.Draw(gameTime);

            // Counted even while rendering is off, so Gps measures Draw calls, not rendered
            // frames.
            m_gpsCounter++;
        }

        #endregion

        #region Graphic Adapter

        #region Preparation to work with a PC's external graphics adapter.

        // You are going to need PerfHUD if you want to use this.
        public void graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {
            // Look for NVIDIA PerfHUD adapter.
            // If it is present, override default settings to run with it, and to allow
            // PerfHUD to run.
            foreach (GraphicsAdapter adapter in GraphicsAdapter.Adapters)
            {
                // If so, choose it, and choose the perfHUD profile.
                if (adapter.Description.Contains("NVIDIA PerfHUD"))
                {
                    // With PerfHUD the device must use that adapter and the Reference device type,
                    // or PerfHUD will not attach.
                    e.GraphicsDeviceInformation.Adapter = adapter;
                    break;
                }
            }
        }

        #endregion

        #endregion

    }
}
