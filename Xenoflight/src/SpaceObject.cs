using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Physics2DDotNet;

namespace Xenoflight
{
	/// <summary>
	/// Anything in space with a sprite and a physics body. Positions are in physics units (tiles).
	/// </summary>
	abstract class SpaceObject
	{
		protected GameState _gameState;
		protected internal Texture2D _texture;
		private Body _body;

		public SpaceObject(GameState gameState)
		{
			_gameState=gameState;
			// The sprite is named after the class (Gradius.png, Asteroid.png). It is loaded before
			// CollisionShape is read, which may use its size.
			_texture=Texture2D.FromFile(gameState._graphics.GraphicsDevice,Path.Combine(Paths.Sprites,GetType().Name+".png"));
			// Infinite inertia: objects never turn, so sprites are drawn unrotated.
			_body=new Body(new PhysicsState(),CollisionShape,new MassInfo(Mass,float.PositiveInfinity),gameState._physicsCoefficients,new Lifespan());
		}

		//--Properties
		public Body Body
		{get{return _body;}}
		public Vector2 Location
		{get{return new Vector2(_body.State.Position.Linear.X,_body.State.Position.Linear.Y);}}
		public abstract Physics2DDotNet.Shape CollisionShape{get;}
		public abstract float Mass{get;}
		//--Functions
		public virtual void Collided(SpaceObject so)
		{
			Log.log("xeno.physics.collisions",ToString()+" collided with "+so.ToString());
		}
		public virtual void Die()
		{
			_gameState._spriteManager.Remove(this);
		}
	}
}
