/*
 * Sets up the game on top of PerfectGame. It configures bloom post-processing and wires the shared
 * physics engine, sound bank and content into the global singletons. It creates the world entity
 * lists and registers every game state, starting with the start menu. Bloom is rebuilt whenever
 * the graphics device resets.
 */
using System;
using Microsoft.Xna.Framework;
using PerfectGameEngine;
using TheGame.Code.States;
using Microsoft.Xna.Framework.Graphics;

namespace TheGame
{
	public class ManifestoGame : PerfectGame
	{
        private BloomPostprocess.BloomComponent m_bloomComponent;

        /// <summary>
        /// When this is false, the bloom component is still created but is never added to
        /// Components.
        /// </summary>
        private bool m_useBloom;

		public ManifestoGame(int width, int height, bool fullscreen, bool useBloom, bool useVSync)
            : base(width, height, fullscreen, useVSync)
		{
            m_useBloom = useBloom;
		}

		protected override void Initialize()
		{
            // Bloom is set up before base.Initialize, so a component added here is already in
            // Components when XNA initializes components.
            setupBloom();
			base.Initialize ();
            Window.Title = "Blueberry Garden";

            // The entity factory needs the physics engine and sound bank before any entity is
            // created.
            GameEntityFactory.Instance.setPhysicsEngine(m_physicsEngine);
            GameEntityFactory.Instance.setSoundBank(m_soundBank);
            

            Sea.Instance.Level = 10700f;
            Sea.Instance.TheColor = new Color(new Vector4(1.0f, 1.0f, 1.0f, 1.0f));
            // reset wave level in physics
            World.Instance.changeWaterLevelPhysics();

            HelpManager.Instance.setSoundBank(m_soundBank);

            View.Instance.setMargin(500f);

            // SpriteSheetMgr has to be set up before HelpManager asks it for the Signs sheet.
            SpriteSheetMgr.Instance.setup(Content);
            HelpManager.Instance.setSpriteSheet(SpriteSheetMgr.Instance.Signs);

            // These named lists are registered up front for the entities that the game code adds
            // later.
            World.Instance.createEntityList("Signs");
            World.Instance.createEntityList("Plants");
            World.Instance.createEntityList("Creatures");
            World.Instance.createEntityList("OtherObjects");
            World.Instance.createEntityList("Fruits");
            World.Instance.createEntityList("Pieces");
            World.Instance.createEntityList("Clouds");
				
            // States are built after base.Initialize, which in XNA also runs LoadContent.
            StartMenuState startMenuState = new StartMenuState();
            startMenuState.setup(m_spriteBatch, Content, m_soundBank);
            m_states.Add(startMenuState);

            StartLevelState startLevelState = new StartLevelState();
            startLevelState.ContentManager = Content;
            startLevelState.SpriteBatch = m_spriteBatch;
            m_states.Add(startLevelState);

            m_states.Add(new GroundEditState());

            PlayState playState = new PlayState();
            playState.setup(m_spriteBatch, Content, m_soundBank);
            m_states.Add(playState);

            EntityEditState entityEditState = new EntityEditState();
            entityEditState.setPhysics(m_physicsEngine);
            m_states.Add(entityEditState);

            OptionsState optionsState = new OptionsState();
            optionsState.setup(m_spriteBatch, Content, m_soundBank);
            m_states.Add(optionsState);

            CreditsState creditsState = new CreditsState();
            creditsState.setup(m_spriteBatch, Content, m_soundBank);
            m_states.Add(creditsState);

            TheEndState theEndState = new TheEndState();
            theEndState.setup(m_spriteBatch, Content, m_soundBank);
            m_states.Add(theEndState);

            DreamState dreamState = new DreamState();
            dreamState.setup(m_spriteBatch, Content, m_soundBank);
            m_states.Add(dreamState);

            // The first registered state, the start menu, is the active state at launch.
            m_state = m_states[0];
		}


        protected override void LoadContent()
        {
            base.LoadContent();
            GameEntityFactory.Instance.setGraphicsDevices(m_spriteBatch, Content);
            HelpManager.Instance.setGraphicsDevices(m_spriteBatch, Content);

            // Subscribing here means the bloom component is rebuilt after each device reset.
            m_graphicsDeviceManager.DeviceReset += m_graphicsDeviceManager_DeviceReset;
        }

        protected void m_graphicsDeviceManager_DeviceReset(object o, EventArgs args)
        {
            // The old component is removed first so that setupBloom does not leave two bloom
            // components in Components.
            Components.Remove(m_bloomComponent);
            setupBloom();
        }
            
        private void setupBloom()
        {
            m_bloomComponent = null;
            BloomPostprocess.BloomComponent.setup(this);
            m_bloomComponent = BloomPostprocess.BloomComponent.Instance;
            // Uses the preset at index 9 of PresetSettings.
            m_bloomComponent.Settings = BloomPostprocess.BloomSettings.PresetSettings[9];
            if (m_useBloom)
                Components.Add(m_bloomComponent);
        }

        
	}
}
