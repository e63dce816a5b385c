/*
 * Turns input into ship velocity changes each frame and keeps the camera on the ship. Update works
 * in this order: it first snaps small velocity components to zero, then applies at most one
 * vertical and one horizontal key, and finally recomputes the game state's shared draw location
 * from the ship's position. All scaling uses elapsed seconds times the game state's time scale.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using InputControls = Xenoflight.InputServices.InputControls;
using Physics2DDotNet;
using Physics2DDotNet.Math2D;

namespace Xenoflight
{
	class Player:GameComponent
	{
		private GameState _gameState;
		private Ship _ship;
		private InputServices.InputServiceProvider _input;
		
		public Player(GameState gameState,Ship ship):base(gameState._game)
		{
			Log.log("xeno.player","Initializing player on ship "+ship.ToString());
			_gameState=gameState;
			_ship=ship;
			
			Log.log("xeno.player.input","Binding to input service...");
			_input=(InputServices.InputServiceProvider)_gameState._game.Services.GetService(typeof(InputServices.InputServiceProvider));
			
			Log.log("xeno.player.input","Found "+_input.ToString()	);
			
			// Only this constructor attaches the removal handler; the overload that takes an
			// explicit input service does not.
			_ship.Body.Removed+=Body_Removed;
		}

		private void Body_Removed(object sender,RemovedEventArgs e){
			
		}

		public Player(GameState gameState,Ship ship,InputServices.InputServiceProvider input):base(gameState._game)
		{
			Log.log("xeno.player","Initializing player on ship "+ship.ToString());
			_gameState=gameState;
			_ship=ship;

			Log.log("xeno.player.input","Using passed in input service "+input.ToString());
			_input=input;
		}

		public override void Update(GameTime gameTime)
		{
			Log.log("xeno.player","Update("+gameTime.ElapsedGameTime.TotalSeconds+")");
			
			// For example, 0.016 s elapsed with a time scale of 1 gives a scale of 0.016, so a =
			// 0.4 × 0.016 = 0.0064.
			float scale=(float)gameTime.ElapsedGameTime.TotalSeconds*_gameState._timeScale;
			float a=Constants.shipAutoLevel*scale;
			//Slow XY
			if(_ship.Body.State.Velocity.Linear.X<a && _ship.Body.State.Velocity.Linear.X>-a)
				_ship.Body.State.Velocity.Linear.X=0;
			// A component whose magnitude is strictly below a becomes zero, which stops slow drift
			// once no key is held.
			if(_ship.Body.State.Velocity.Linear.Y<a && _ship.Body.State.Velocity.Linear.Y>-a)
				_ship.Body.State.Velocity.Linear.Y=0;

			//Controls
			if(_input.IsKeyDown(InputControls.Up)){
				Log.log("xeno.player.input","Up");
				// Up lowers Y, so Y grows downward. Acceleration is added only while the ship is
				// under the speed cap, so a single step can overshoot the cap slightly.
				if(_ship.Body.State.Velocity.Linear.Y>-_ship.Up.Speed)
					_ship.Body.State.Velocity.Linear.Y-=_ship.Up.Acceleration*scale;
			}else if(_input.IsKeyDown(InputControls.Down)){
				Log.log("xeno.player.input","Down");
				if(_ship.Body.State.Velocity.Linear.Y<_ship.Down.Speed)
					_ship.Body.State.Velocity.Linear.Y+=_ship.Down.Acceleration*scale;
			}
			// The checks are else-if chains, so Up wins over Down and Left wins over Right when
			// both are held.
			if(_input.IsKeyDown(InputControls.Left)){
				Log.log("xeno.player.input","Left");
				if(_ship.Body.State.Velocity.Linear.X>-_ship.Backwards.Speed)
					_ship.Body.State.Velocity.Linear.X-=_ship.Backwards.Acceleration*scale;
			}else if(_input.IsKeyDown(InputControls.Right)){
				Log.log("xeno.player.input","Right");
				if(_ship.Body.State.Velocity.Linear.X<_ship.Forwards.Speed)
					_ship.Body.State.Velocity.Linear.X+=_ship.Forwards.Acceleration*scale;
			}

			if(_input.IsKeyDown(InputControls.Select)){
				Log.log("xeno.player.input","Select");
			}
			if(_input.IsKeyDown(InputControls.Menu)){
				Log.log("xeno.player.input","Menu");
				// The Menu key ends the whole game immediately.
				_gameState._game.Exit();
			}
			if(_input.IsKeyDown(InputControls.Fire1)){
				Log.log("xeno.player.input","Fire1");
			}
			if(_input.IsKeyDown(InputControls.Fire2)){
				Log.log("xeno.player.input","Fire2");
			}

			//Make sure boundaries aren't breached
			//X-dimension
			_gameState._drawLocation.X=_ship.Location.X*_gameState._tileWidth-(_gameState._graphics.GraphicsDevice.Viewport.Width/3f);
			if(_gameState._drawLocation.X<0){
				_gameState._drawLocation.X=0;
			}
			//Y-dimension
			_gameState._drawLocation.Y=_ship.Location.Y*_gameState._tileHeight-(_gameState._graphics.GraphicsDevice.Viewport.Height/2f);
			// Only the lower bound is clamped, so the view can scroll past the right or bottom
			// edge of the map.
			if(_gameState._drawLocation.Y<0){
				_gameState._drawLocation.Y=0;
			}
			base.Update(gameTime);
		}
	}
}
