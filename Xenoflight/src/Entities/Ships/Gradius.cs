/*
 * A concrete ship with a fixed mass, identical movement limits in all four directions, and a
 * collision rectangle that is rebuilt on every read of CollisionShape. Any collision, whatever it
 * hits, calls Die, and dying only removes the ship from the game state's sprite manager.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Physics2DDotNet;
using Physics2DDotNet.Shapes;
using AdvanceMath.Geometry2D;

namespace Xenoflight.Entities.Ships
{
	class Gradius:Ship
	{
		public Gradius(GameState gs):base(gs)
		{
		}
		
		//--Properties
		public override Physics2DDotNet.Shape CollisionShape
		{get{Log.log("xeno.physics.ship","Collision rectangle is "+(_texture.Width/_gameState._tileWidth)+"x"+(_texture.Height/_gameState._tileHeight));
				// The log reports the texture size in tiles, but the collision shape is always a
				// fixed 1x2 rectangle.
				return new Polygon(Polygon.CreateRectangle(1f,2f),Constants.physicsGridSize);}}
		public override float Mass
		{get{return 105000;}}
		public override MovementLimits Forwards
		{get{return new MovementLimits(8,8);}}
		public override MovementLimits Backwards
		{get{return new MovementLimits(8,8);}}
		public override MovementLimits Up
		{get{return new MovementLimits(8,8);}}
		public override MovementLimits Down
		{get{return new MovementLimits(8,8);}}
		//--Functions
		public override void Collided(SpaceObject so)
		{
			// The other object is ignored, so every contact is fatal to this ship.
			Die();
		}
		public override void Die()
		{
			_gameState._spriteManager.Remove(this);
		}

	}
}
