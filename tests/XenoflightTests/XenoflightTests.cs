/*
 * Builds a separate Xenoflight game for each test, disposes it with using, and runs it frame by
 * frame while inspecting its private state by reflection. start runs the first frame and fetches
 * the private gs GameState, and field reads any private instance field. find returns the tag of
 * the first physics body whose tag has the given type. hold replaces MonoGame's list of pressed
 * keys, and the test that uses it releases them in finally. The tests cover map loading, ship
 * thrust and camera follow, collisions and tile-file parsing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Physics2DDotNet;
using Xenoflight;
using Xenoflight.Entities.Litter;
using Xenoflight.Entities.Ships;
using Xunit;
using XenoflightGame = Xenoflight.Xenoflight;

namespace XenoflightTests
{
	public class XenoflightTests
	{
		// MonoGame keeps the keys that SDL's key events report in a list; the test hands it its own.
		private static void hold(params Keys[] keys)
		{
			typeof(Keyboard).GetMethod("SetKeys",BindingFlags.NonPublic|BindingFlags.Static).Invoke(null,new object[]{new List<Keys>(keys)});
		}

		private static T field<T>(object o,string name)
		{
			return (T)o.GetType().GetField(name,BindingFlags.NonPublic|BindingFlags.Instance).GetValue(o);
		}

		// Runs Initialize and the first frame, then hands out the game's shared state.
		private static GameState start(XenoflightGame game)
		{
			game.RunOneFrame();
			return field<GameState>(game,"gs");
		}

		private static SpaceObject find<T>(GameState gs)
		{
			// First throws InvalidOperationException if no body carries a tag of type T.
			return (SpaceObject)gs._physicsEngine.Bodies.First(b=>b.Tag is T).Tag;
		}

		[Fact]
		public void StartLoadsDefaultMapAndAddsShipAndAsteroidButNeedsTheMap()
		{
			using(XenoflightGame game=new XenoflightGame())
			{
				GameState gs=start(game);
				Assert.Contains(gs._map,game.Components);
				// The default map gives exactly two bodies: the ship and the asteroid.
				Assert.Equal(2,gs._physicsEngine.Bodies.Count);
				Assert.IsType<Gradius>(find<Gradius>(gs));
				Assert.IsType<Asteroid>(find<Asteroid>(gs));
			}
			string maps=Paths.Maps;
			// Paths.Maps is static, so it is pointed at a directory that does not exist and
			// restored in finally for later tests.
			Paths.Maps=Path.Combine(Path.GetTempPath(),"no-such-maps");
			try
			{
				using(XenoflightGame game=new XenoflightGame())
				{
					// Assert.Throws passes only for an exception of exactly type Exception, not a
					// subclass.
					Assert.Throws<Exception>(()=>game.RunOneFrame());
				}
			}
			finally
			{
				Paths.Maps=maps;
			}
		}

		[Fact]
		public void RightRaisesSpeedToTheLimitAndCameraFollowsClampedAtZero()
		{
			using(XenoflightGame game=new XenoflightGame())
			{
				GameState gs=start(game);
				Ship ship=(Ship)find<Gradius>(gs);
				Assert.Equal(Vector2.Zero,gs._drawLocation);
				// Up as well, so the ship climbs out of the asteroid's row.
				hold(Keys.Right,Keys.Up);
				try
				{
					// One frame's gain in speed at 60 ticks per second; the speed may overshoot
					// the limit by at most this step.
					float step=ship.Forwards.Acceleration/60f;
					float max=0;
					for(int i=0;i<90;i++)
					{
						game.Tick();
						max=Math.Max(max,ship.Body.State.Velocity.Linear.X);
					}
					Assert.InRange(ship.Body.State.Velocity.Linear.X,ship.Forwards.Speed,ship.Forwards.Speed+step);
					Assert.InRange(max,ship.Forwards.Speed,ship.Forwards.Speed+step);
					// The camera keeps the ship a third from the left (up to one frame behind) and
					// stops at 0 above the map.
					float width=gs._graphics.GraphicsDevice.Viewport.Width;
					// The camera may lag by one frame of travel at the top speed, converted to
					// pixels, plus 0.01 for rounding.
					Assert.InRange(ship.Location.X*gs._tileWidth-width/3-gs._drawLocation.X,0,max*gs._tileWidth/60f+0.01f);
					Assert.True(gs._drawLocation.X>0);
					Assert.Equal(0,gs._drawLocation.Y);
				}
				finally
				{
					hold();
				}
			}
		}

		[Fact]
		public void AsteroidReachingTheShipRemovesTheShip()
		{
			using(XenoflightGame game=new XenoflightGame())
			{
				GameState gs=start(game);
				SpaceObject ship=find<Gradius>(gs);
				SpaceObject asteroid=find<Asteroid>(gs);
				// The loop ends as soon as a body is removed, or after 300 ticks.
				for(int i=0;i<300 && gs._physicsEngine.Bodies.Count==2;i++)
					game.Tick();
				Assert.Equal(new Body[]{asteroid.Body},gs._physicsEngine.Bodies);
				// The private _sprites map must also drop the ship, leaving only the asteroid's
				// entry.
				Dictionary<SpaceObject,string> sprites=field<Dictionary<SpaceObject,string>>(gs._spriteManager,"_sprites");
				Assert.Equal(new SpaceObject[]{asteroid},sprites.Keys);
			}
		}

		[Fact]
		public void TileManagerReadsCommentsBaseAndExtAndSizesToGreatestIndex()
		{
			using(XenoflightGame game=new XenoflightGame())
			{
				GameState gs=start(game);
				string file=Path.GetTempFileName();
				// The comment line, the blank line, base and ext are read as settings; indices 0
				// and 3 size the table to 4, so 1 and 2 stay null and 4 is out of range.
				File.WriteAllText(file,"# test tiles\n\nbase /space/\next png\n0 empty\n3 rock\n");
				TileManager tiles=new TileManager(gs._graphics,"space");
				tiles.Load(gs._graphics,file);
				Assert.NotNull(tiles[0]);
				Assert.NotNull(tiles[3]);
				Assert.Null(tiles[1]);
				Assert.Null(tiles[2]);
				Assert.Throws<IndexOutOfRangeException>(()=>tiles[4]);
			}
		}
	}
}
