/*
 * Game entry point. Initialize builds the shared game state, registers logging first so that every
 * later step can log, then sets up physics, input, the player's ship, one asteroid and the map.
 * Objects are connected through the game state and the Components collection. The input service is
 * registered before Player is constructed, because Player's constructor looks it up from Services.
 */
#region Using statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Physics2DDotNet;
using Physics2DDotNet.Shapes;
using Physics2DDotNet.Math2D;
using Physics2DDotNet.Solvers;
using Physics2DDotNet.Detectors;
using Physics2DDotNet.Loggers;
using AdvanceMath.Geometry2D;
#endregion

namespace Xenoflight
{
	public class Xenoflight:Game
	{
		GraphicsDeviceManager graphics;
		ContentManager content;
		GameState gs=new GameState();

		public Xenoflight()
		{
			graphics=new GraphicsDeviceManager(this);			
			content=new ContentManager(this.Services);
		}

//---Initialize
		protected override void Initialize()
		{
			// This replaces the instance made by the field initializer, so only the one built here
			// is wired to the game.
			gs=new GameState();
			gs._game=this;
			gs._graphics=graphics;

			Dictionary<string,string>logFacilities=new Dictionary<string,string>();
			logFacilities.Add("xeno","xeno");
			logFacilities.Add("xeno.init","xeno.init");
			logFacilities.Add("xeno.engine","xeno.engine");
			logFacilities.Add("xeno.physics","xeno.physics");
			logFacilities.Add("xeno.physics.collisions","xeno.physics.collisions");
			logFacilities.Add("xeno.physics.engine","xeno.physics.engine");
			logFacilities.Add("xeno.physics.ship","xeno.physics.ship");
			logFacilities.Add("xeno.player","xeno.player");
			logFacilities.Add("xeno.player.input","xeno.player.input");

			Log log=new Log(gs,logFacilities);
			Components.Add(log);
			Log.log("xeno.init","Logging subsystem initialized");

			Log.log("xeno.init","Initializing physics subsystem");
			gs._physicsEngine=new PhysicsEngine();
			Log.log("xeno.init","\tInitializing physics debugging");
			// The debugger subscribes right after the engine is created, so it sees the adds made
			// by every later step.
			Components.Add(new PhysicsDebugger(gs,gs._physicsEngine,"xeno.physics.engine"));
			Log.log("xeno.init","\tCreating broad phase collision detector");
			gs._physicsEngine.BroadPhase=new SweepAndPruneDetector();
			Log.log("xeno.init","\tCreating solver");
			SequentialImpulsesSolver solver=new SequentialImpulsesSolver();
			// Twelve iterations with split impulse, a 0.7 bias and 0.1 allowed penetration set how
			// firmly overlaps are pushed apart.
			solver.Iterations=12;
			solver.SplitImpulse=true;
			solver.BiasFactor=0.7f;
			solver.AllowedPenetration=0.1f;
			gs._physicsEngine.Solver=solver;
			Log.log("xeno.init","\tInitializing coefficients");
			gs._physicsCoefficients=new Coefficients(0.5f,0.4f,0.4f);
			

			Log.log("xeno.init","Initializing input subsystem");
			Services.AddService(typeof(InputServices.InputServiceProvider),new InputServices.KeyboardInputService());


			Log.log("xeno.init","Initializing sprite manager");
			gs._spriteManager=new SpriteManager(gs);
			Log.log("xeno.init","\tCreating ship");
			Ship s=new Entities.Ships.Gradius(gs);
			gs._spriteManager.Add(s,"ship");
			Components.Add(new BodyDebugger(gs,s.Body,"xeno.physics.ship"));
			// ALVector2D takes the angle first, so the ship starts at (3, 6), unrotated, moving 3
			// in X and 0.1 in Y.
			s.Body.State.Position=new ALVector2D(0.0f,3f,6f);
			s.Body.State.Velocity=new ALVector2D(0.0f,3f,0.1f);
			Log.log("xeno.init","\tCreating input translator");
			Components.Add(new Player(gs,s));
			Log.log("xeno.init","\tCreating junk");
			SpaceObject a=new Entities.Litter.Asteroid(gs);
			gs._spriteManager.Add(a,"asteroid");
			a.Body.State.Position=new ALVector2D(0.0f,20f,6f);
			// The asteroid starts at (20, 6) and moves −5 in X, heading back along the ship's row.
			a.Body.State.Velocity=new ALVector2D(0.0f,-5f,0.0f);

			Log.log("xeno.init","Initializing FPS displayer");
			FPSCounter f=new FPSCounter(gs);

			Log.log("xeno.init","Loading default map");
			Map m=Map.FromFile(gs,"default.map");
			// A missing map aborts startup with a plain exception.
			if(m==null)throw new System.Exception();
			gs._map=m;
			Components.Add(m);


			// The FPS counter is created earlier but added only after the map, so it follows the
			// map in component order.
			Components.Add(f);
			Components.Add(gs._spriteManager);


			Log.log("xeno.init","Done");
			
			base.Initialize();
		}
	}
}
