/*
 * Logs changes to the physics engine's contents. The constructor subscribes to the engine's add
 * and remove events for bodies, joints and logics. Each handler then writes the size of that one
 * batch under the facility name the caller chose. The class keeps no other state and does not
 * override Update, so adding it to Components only ties it to the game; the logging runs from
 * construction onward.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Physics2DDotNet;
using Physics2DDotNet.Solvers;
using Physics2DDotNet.Math2D;

namespace Xenoflight
{
	class PhysicsDebugger:GameComponent
	{
		private GameState _gameState;
		private string _facility;
		private PhysicsEngine _engine;
		
		public PhysicsDebugger(GameState gameState,PhysicsEngine engine,string facility):base(gameState._game)
		{
			_gameState=gameState;
			_engine=engine;
			_facility=facility;

			// These handlers are never unsubscribed, so the engine keeps this debugger reachable
			// for as long as the engine itself is alive.
			engine.BodiesAdded+=_physicsEngine_BodiesAdded;
			engine.BodiesRemoved+=_physicsEngine_BodiesRemoved;

			engine.JointsAdded+=_physicsEngine_JointsAdded;
			engine.JointsRemoved+=_physicsEngine_JointsRemoved;

			engine.LogicsAdded+=_physicsEngine_LogicsAdded;
			engine.LogicsRemoved+=_physicsEngine_LogicsRemoved;
		}
		
		private void _physicsEngine_LogicsRemoved(object sender,Physics2DDotNet.CollectionEventArgs<Physics2DDotNet.PhysicsLogic> e){
			// Count is the number of items in this single event, not the engine's running total.
			Log.log(_facility,"LogicsRemoved: "+e.Collection.Count);
		}
		private void _physicsEngine_LogicsAdded(object sender,Physics2DDotNet.CollectionEventArgs<Physics2DDotNet.PhysicsLogic> e){
			Log.log(_facility,"LogicsAdded: "+e.Collection.Count);
		}
		private void _physicsEngine_JointsRemoved(object sender,Physics2DDotNet.CollectionEventArgs<Physics2DDotNet.Joint> e){
			Log.log(_facility,"JointsRemoved: "+e.Collection.Count);
		}
		private void _physicsEngine_JointsAdded(object sender,Physics2DDotNet.CollectionEventArgs<Physics2DDotNet.Joint> e){
			Log.log(_facility,"JointsAdded: "+e.Collection.Count);
		}
		private void _physicsEngine_BodiesRemoved(object sender,Physics2DDotNet.CollectionEventArgs<Physics2DDotNet.Body> e){
			Log.log(_facility,"BodiesRemoved: "+e.Collection.Count);
		}
		private void _physicsEngine_BodiesAdded(object sender,Physics2DDotNet.CollectionEventArgs<Physics2DDotNet.Body> e){
			Log.log(_facility,"BodiesAdded: "+e.Collection.Count);
		}
	}
}
