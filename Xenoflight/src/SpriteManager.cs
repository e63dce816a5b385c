using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Physics2DDotNet;

namespace Xenoflight
{
	/// <summary>
	/// Keeps the named space objects: puts their bodies into the physics engine, steps the engine
	/// each frame, passes collisions on to the objects and draws their sprites.
	/// </summary>
	class SpriteManager:DrawableGameComponent
	{
		private GameState _gameState;
		private Dictionary<SpaceObject,string> _sprites=new Dictionary<SpaceObject,string>();
		private SpriteBatch _spriteBatch;

		public SpriteManager(GameState gameState):base(gameState._game)
		{
			_gameState=gameState;
		}

		protected override void LoadContent()
		{
			_spriteBatch=new SpriteBatch(GraphicsDevice);
		}

		//---Manipulation
		public void Add(SpaceObject obj,string name)
		{
			Log.log("xeno.physics","Adding "+name);
			_sprites.Add(obj,name);
			obj.Body.Tag=obj;
			obj.Body.Collided+=Body_Collided;
			_gameState._physicsEngine.AddBody(obj.Body);
		}

		public void Remove(SpaceObject obj)
		{
			// The engine drops an expired body at its next update, so removing twice does no harm.
			_sprites.Remove(obj);
			obj.Body.Lifetime.IsExpired=true;
		}
		//---End Manipulation

		private void Body_Collided(object sender,CollisionEventArgs e)
		{
			SpaceObject so=(SpaceObject)((Body)sender).Tag;
			so.Collided((SpaceObject)e.Other.Tag);
		}

		public override void Update(GameTime gameTime)
		{
			float secs=(float)gameTime.ElapsedGameTime.TotalSeconds;
			_gameState._physicsEngine.Update(secs*_gameState._timeScale,secs);
			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime)
		{
			_spriteBatch.Begin();
			foreach(SpaceObject so in _sprites.Keys)
			{
				// Bodies are centred on their location, so the sprite is too.
				Vector2 position=so.Location*new Vector2(_gameState._tileWidth,_gameState._tileHeight)-_gameState._drawLocation;
				Vector2 origin=new Vector2(so._texture.Width/2f,so._texture.Height/2f);
				_spriteBatch.Draw(so._texture,position,null,Color.White,0f,origin,1f,SpriteEffects.None,0f);
			}
			_spriteBatch.End();
			base.Draw(gameTime);
		}
	}
}
