/*
 * Subscribes to one body's Collided and Removed events on construction and logs a line for each
 * under the given facility, so output appears only if Log has that facility registered.
 */
using Microsoft.Xna.Framework;
using Physics2DDotNet;

namespace Xenoflight
{
	/// <summary>
	/// Logs the collisions and the removal of one body.
	/// </summary>
	class BodyDebugger:GameComponent
	{
		private GameState _gameState;
		private string _facility;
		private Body _body;

		public BodyDebugger(GameState gameState,Body body,string facility):base(gameState._game)
		{
			_gameState=gameState;
			_body=body;
			_facility=facility;

			body.Collided+=_body_Collided;
			body.Removed+=_body_Removed;
		}

		private void _body_Collided(object sender,CollisionEventArgs e){
			Log.log(_facility,"Collided with "+e.Other.Tag);
		}
		private void _body_Removed(object sender,RemovedEventArgs e){
			Log.log(_facility,"Removed");
		}
	}
}
