/*
 * Loads a numbered set of tile textures from a tileset text file and serves them by integer index.
 * Each file line is a comment, an empty line, a "base" or "ext" setting, or an "index name" pair.
 * A pair loads a texture from the tiles path plus the current base, the name and the extension.
 * The dictionary is then copied into an array sized to the largest key, and sparse keys leave null
 * slots.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;
using Physics2DDotNet;
using Physics2DDotNet.Shapes;
using Physics2DDotNet.Math2D;

namespace Xenoflight
{
	class TileManager
	{
		private Texture2D[] _textures;

		public int Width
		{
			// The tile size is fixed at 32 pixels and does not depend on the loaded textures.
			get { return 32; }
		}

		public int Height
		{
			get { return 32; }
		}
		
		//---Initialization
		public TileManager(GraphicsDeviceManager graphics,string textureFilename)
		{
			// A bare name like "x" becomes Paths.Tiles/x.tileset.
			textureFilename=Path.Combine(Paths.Tiles,textureFilename+".tileset");

			Load(graphics,textureFilename);
		}
		//---End Initialization
		public void Dispose()
		{
			foreach(Texture2D texture in _textures)
			{
				texture.Dispose();
			}
		}
		
		//---Manipulation
		public void Load(GraphicsDeviceManager graphics,string filename)
		{
			Dictionary<int,Texture2D>textures=new Dictionary<int,Texture2D>();
			using StreamReader st=new StreamReader(filename);
			string baseDir="/";
			string ext="";
			while(!st.EndOfStream){
				string l=st.ReadLine();
				// The empty-string test runs first, so Substring is never called on an empty line.
				if(l=="" || l.Substring(0,1)=="#")continue; //Comment or empty line
					
				string[] split=l.Split(' '); //Split (number path) tuples
				
				// Settings apply only to the pairs that follow them. For example, "base /ships/",
				// then "ext png", then "3 hull" loads tiles path + "/ships/hull.png" into slot 3.
				switch(split[0]){
					case "base": //Base directory
						baseDir=split[1];
						break;
					case "ext":
						ext="."+split[1];
						break;
					default:
						// A repeated index makes Dictionary.Add throw. A non-numeric index makes
						// int.Parse throw.
						textures.Add(int.Parse(split[0]),Texture2D.FromFile(graphics.GraphicsDevice,Paths.Tiles+baseDir+split[1]+ext));
						break;
				}
				
				// The largest key starts at 0, so a negative key fails later when it is used to
				// index the array.
				int greatestKey=0;
				foreach(int key in textures.Keys)
				{
					if(key>greatestKey)
						greatestKey=key;
				}
				_textures=new Texture2D[greatestKey+1];
				foreach(KeyValuePair<int,Texture2D>kvp in textures)
				{
					_textures[kvp.Key]=kvp.Value;
				}
			}
		}
		//---End Manipulation
		//---Properties
		public Texture2D this [int index]
		{
			get{return _textures[index];}
		}
		//---End properties
	}
}
