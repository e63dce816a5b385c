using Microsoft.Xna.Framework;
using Physics2DDotNet;

namespace Xenoflight
{
	/// <summary>
	/// State shared by every subsystem. Objects keep a reference to it, so fields set later are
	/// seen by all of them.
	/// </summary>
	class GameState
	{
		public Game _game;
		public GraphicsDeviceManager _graphics;
		public PhysicsEngine _physicsEngine;
		public Coefficients _physicsCoefficients;
		public SpriteManager _spriteManager;
		public Map _map;
		public float _timeScale=1f;
		/// <summary>
		/// Camera position: the world pixel drawn at the top left of the screen.
		/// </summary>
		public Vector2 _drawLocation;
		/// <summary>
		/// Pixels per physics unit; the TileManager's tile size.
		/// </summary>
		public int _tileWidth=32;
		public int _tileHeight=32;
	}
}
