using Physics2DDotNet;
using Physics2DDotNet.Shapes;

namespace Xenoflight.Entities.Litter
{
	/// <summary>
	/// A 2x2 rock that drifts and survives collisions.
	/// </summary>
	class Asteroid:SpaceObject
	{
		public Asteroid(GameState gs):base(gs)
		{
		}

		//--Properties
		public override Physics2DDotNet.Shape CollisionShape
		{get{return new Polygon(Polygon.CreateRectangle(2f,2f),Constants.physicsGridSize);}}
		public override float Mass
		{get{return 200000;}}
	}
}
