/*
 * An abstract base for controllable craft. It takes on SpaceVehicle's four directional movement
 * limits and forces each subclass to define its own collision and death handling.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Physics2DDotNet;
using Physics2DDotNet.Shapes;
using AdvanceMath.Geometry2D;

namespace Xenoflight
{
	abstract class Ship:SpaceObject,SpaceVehicle
	{
		public abstract MovementLimits Forwards{get;}
		public abstract MovementLimits Backwards{get;}
		public abstract MovementLimits Up{get;}
		public abstract MovementLimits Down{get;}

		public abstract override void Collided(SpaceObject so);
		public abstract override void Die();

		public Ship(GameState gameState):base(gameState)
		{
		}
	}
}
