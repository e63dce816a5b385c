/*
 * The four directional movement limits that Player reads for vertical and horizontal speed caps
 * and acceleration.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Physics2DDotNet;
using Physics2DDotNet.Shapes;
using AdvanceMath.Geometry2D;

namespace Xenoflight
{
	interface SpaceVehicle
	{
		MovementLimits Forwards{get;}
		MovementLimits Backwards{get;}
		MovementLimits Up{get;}
		MovementLimits Down{get;}		
	}
}
