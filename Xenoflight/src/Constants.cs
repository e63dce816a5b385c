/*
 * Shared tuning values: polygon grid spacing for collision shapes, and the ship's velocity
 * snap-to-zero rate.
 */
namespace Xenoflight
{
	static class Constants{
		public const float physicsGridSize=0.1f;
		public const float shipAutoLevel=0.4f;
	};
}
