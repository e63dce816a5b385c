/*
 * Loads a level behind a loading screen. enter only notes whether it got a save path (a non-empty
 * creation string) or should start a new game, and makes sure the loading image is loaded. The
 * first update after entering then does all the work at once: it resets the world, loads a save
 * file, places the sea and the view, asks for PlayState, preloads textures and, for a new game,
 * spawns creatures and clouds. render keeps drawing the world with the loading image centred over
 * it. SpriteBatch and ContentManager must be set before enter, which loads through the content
 * manager.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using TheGame;
using PerfectGameEngine;

namespace TheGame.Code.States
{
  class StartLevelState : State
  {
    ContentManager m_contentManager;
    SpriteBatch m_spriteBatch;

    Texture2D m_loadingTexture;
    /// <summary>
    /// False after enter and true once loadingLevelStuff has run, so the level loads exactly once
    /// per entry.
    /// </summary>
    bool m_continue;

    /// <summary>
    /// True when enter got an empty string; decides which save file is loaded and whether creatures
    /// and clouds are spawned.
    /// </summary>
    bool m_newGame;
    /// <summary>
    /// Save path for a continued game; it keeps an older value on a new game, but loadingLevelStuff
    /// ignores it then.
    /// </summary>
    string m_creationStringFromPreviousState;

    public SpriteBatch SpriteBatch
    {
      get { return m_spriteBatch; }
      set { m_spriteBatch = value; }
    }

    public ContentManager ContentManager
    {
      get { return m_contentManager; }
      set { m_contentManager = value; }
    }

    public override void enter(String creationStringFromPreviousState)
    {
      // The texture is loaded on the first entry only and reused after that.
      if (m_loadingTexture == null)
      {
        m_loadingTexture = m_contentManager.Load<Texture2D>("Loading");
      }

      m_newGame = true;
      // Any value other than the empty string, null included, is treated as a save path and marks
      // the game as continued.
      if (creationStringFromPreviousState != "")
      {
        m_newGame = false;
        m_creationStringFromPreviousState = creationStringFromPreviousState;
      }
      m_continue = false;
    }

    private void loadingLevelStuff(String creationStringFromPreviousState)
    {
      // The reset must come before the borders and the save load, so the loaded entities go into
      // an empty world.
      World.Instance.reset();
      World.Instance.setBorders(-20000, 14000, -8000, 23000);
      World.Instance.CenterOfTheWorld = new Vector2(100, 10000);
      // A new game loads save4.xml when World.Instance.m_fullGame is set, and save3.xml otherwise.
      if (m_newGame)
      {
        if (World.Instance.m_fullGame)
        {
          SaveManager.load("Content/save4.xml");
        }
        else
        {
          SaveManager.load("Content/save3.xml");
        }
      }
      else
      {
        SaveManager.load(creationStringFromPreviousState);
      }
      Sea.Instance.Level = 10700;
      // Runs one world step with zero elapsed time after the load, before the view is placed on
      // the world centre.
      World.Instance.update(0);
      View.Instance.setPosition(World.Instance.CenterOfTheWorld.X, World.Instance.CenterOfTheWorld.Y);
      View.Instance.TheTargetFacingDirection = View.TargetFacingDirection.RIGHT;
      
      // This only requests the switch; the preloading and spawning below still run in this same
      // call.
      ChangeToThisState = "TheGame.Code.States.PlayState";

      //Preload content
      m_contentManager.Load<Texture2D>("PlayerWalk");
      m_contentManager.Load<Texture2D>("PlayerWalkLift");
      m_contentManager.Load<Texture2D>("PlayerJumpLeft");
      m_contentManager.Load<Texture2D>("PlayerJumpLift");
      m_contentManager.Load<Texture2D>("PlayerFallLeft");
      m_contentManager.Load<Texture2D>("PlayerFallLift");
      m_contentManager.Load<Texture2D>("PlayerOuch");
      m_contentManager.Load<Texture2D>("PlayerFly");
      m_contentManager.Load<Texture2D>("Plopp");
      m_contentManager.Load<Texture2D>("Bubble");
      m_contentManager.Load<Texture2D>("Frame");
      m_contentManager.Load<Texture2D>("Hat");
      m_contentManager.Load<Texture2D>("Dice");
      m_contentManager.Load<Texture2D>("Door");
      m_contentManager.Load<Texture2D>("Log");
      m_contentManager.Load<Texture2D>("Book");
      m_contentManager.Load<Texture2D>("Kloss");
      m_contentManager.Load<Texture2D>("Salter");
      m_contentManager.Load<Texture2D>("Sea");
      m_contentManager.Load<Texture2D>("Tower");
      m_contentManager.Load<Texture2D>("WaterTap");
      m_contentManager.Load<Texture2D>("Pencil");
      m_contentManager.Load<Texture2D>("Box");
      m_contentManager.Load<Texture2D>("Flask");
      m_contentManager.Load<Texture2D>("Flashlight");
      m_contentManager.Load<Texture2D>("Cirkus");
      m_contentManager.Load<Texture2D>("Cheese");
      m_contentManager.Load<Texture2D>("BigStone");
      //Creatures
      m_contentManager.Load<Texture2D>("PartyHatEat");
      m_contentManager.Load<Texture2D>("PartyHatWalk");
      m_contentManager.Load<Texture2D>("PartyHatKiss");
      
      m_contentManager.Load<Texture2D>("BirdFly");
      m_contentManager.Load<Texture2D>("BirdEat");
      m_contentManager.Load<Texture2D>("BirdWalk");

      m_contentManager.Load<Texture2D>("Border");
      m_contentManager.Load<Texture2D>("Frame");
      m_contentManager.Load<Texture2D>("FlowingWaterFx");

      // A continued game skips this whole block.
      if (m_newGame)
      {
        //spawn the creatures
        List<PerfectGameEngine.Entity> ents = World.Instance.getEnts("OtherObjects").getEnts();
        foreach (PerfectGameEngine.Entity ent in ents)
        {
          if (ent is CreatureSpawner)
          {
            // The loop body runs once, so each spawner produces exactly one creature.
            for (int i = 0; i < 1; i++)
            {
              CreatureSpawner spawner = ent as CreatureSpawner;
              AiCreature aiCreature = null;
              // FILUR, BIRD, SNAIL and ELK each map to a factory call; any other type leaves
              // aiCreature null, so nothing is created.
              if (spawner.TheCreatureType == CreatureSpawner.CreatureType.FILUR)
              {
                aiCreature = GameEntityFactory.Instance.createFilur(spawner.X, spawner.Y);
              }
              else if (spawner.TheCreatureType == CreatureSpawner.CreatureType.BIRD)
              {
                aiCreature = GameEntityFactory.Instance.createBird(spawner.X, spawner.Y);
              }
              else if (spawner.TheCreatureType == CreatureSpawner.CreatureType.SNAIL)
              {
                aiCreature = GameEntityFactory.Instance.createSnail(spawner.X, spawner.Y);
              }
              else if (spawner.TheCreatureType == CreatureSpawner.CreatureType.ELK)
              {
                aiCreature = GameEntityFactory.Instance.createElk(spawner.X, spawner.Y);
              }
              if (aiCreature != null) aiCreature.TheAiState = AiCreature.AiState.IDLE;
            }
          }
        }

        // Places 300 clouds. With the borders and centre set above, x falls in -20000..13999 and y
        // in 5000..9399, since Next excludes its upper bound; the last argument picks one of 0..3.
        for (int i = 0; i < 300; i++)
        {
          GameEntityFactory.Instance.createCloud(
            Helper.random.Next((int)World.Instance.LeftBorder, (int)World.Instance.RightBorder),
            Helper.random.Next((int)World.Instance.CenterOfTheWorld.Y - 5000, (int)World.Instance.CenterOfTheWorld.Y - 600),
            Helper.random.Next(0, 4));
        }
      }
    }

    public override void exit()
    {      
      // Passed on as the creation string when this state is left.
      this.CreationString = "LevelJustStarted";
    }

    /// <summary>
    /// The first call after enter loads the level; every later call does nothing.
    /// </summary>
    public override void update(float dt)
    {
      if (!m_continue)
      {
        loadingLevelStuff(m_creationStringFromPreviousState);
        m_continue = true;
      }
      return;
    }

    public override void render(float dt)
    {
      PerfectGameEngine.World.Instance.render(dt, false);

      // Centres the image with integer division: a view 1280 wide and an image 400 wide give x =
      // 640 - 200 = 440.
      m_spriteBatch.Draw(m_loadingTexture, new Rectangle(PerfectGameEngine.View.Instance.Width / 2 - m_loadingTexture.Width / 2,
        PerfectGameEngine.View.Instance.Height / 2 - m_loadingTexture.Height / 2, m_loadingTexture.Width, m_loadingTexture.Height), Color.White);
    }
  }
}
