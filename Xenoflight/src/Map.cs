using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Xenoflight
{
	/// <summary>
	/// A grid of tile indices drawn as the background, scrolled by the camera.
	/// </summary>
	class Map:DrawableGameComponent
	{
		private GameState _gameState;
		private TileManager _tiles;
		private int[][] _rows;
		private SpriteBatch _spriteBatch;

		public Map(GameState gameState,TileManager tiles,int[][] rows):base(gameState._game)
		{
			_gameState=gameState;
			_tiles=tiles;
			_rows=rows;
		}

		/// <summary>
		/// Reads a map from the maps folder; null if the file can't be read.
		/// </summary>
		public static Map FromFile(GameState gs,string filename)
		{
			try{
				return new TextMapLoader().Load(gs,Path.Combine(Paths.Maps,filename));
			}catch(IOException){
				return null;
			}
		}

		protected override void LoadContent()
		{
			_spriteBatch=new SpriteBatch(GraphicsDevice);
		}

		public override void Draw(GameTime gameTime)
		{
			// The map is the first thing drawn each frame, so it clears the screen behind itself.
			GraphicsDevice.Clear(Color.Black);
			_spriteBatch.Begin();
			for(int y=0;y<_rows.Length;y++)
			{
				for(int x=0;x<_rows[y].Length;x++)
				{
					Vector2 position=new Vector2(x*_tiles.Width,y*_tiles.Height)-_gameState._drawLocation;
					_spriteBatch.Draw(_tiles[_rows[y][x]],position,Color.White);
				}
			}
			_spriteBatch.End();
			base.Draw(gameTime);
		}
	}
}
