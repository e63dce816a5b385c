using System.Collections.Generic;
using System.IO;

namespace Xenoflight
{
	/// <summary>
	/// Reads a text map: a "tileset name" line, then one line per row of space-separated tile
	/// indices. Empty lines and lines starting with # are skipped.
	/// </summary>
	class TextMapLoader:MapLoader
	{
		public Map Load(GameState gameState,string filename)
		{
			string tileset=null;
			List<int[]> rows=new List<int[]>();
			using(StreamReader st=new StreamReader(filename))
			{
				while(!st.EndOfStream){
					string l=st.ReadLine();
					if(l=="" || l.Substring(0,1)=="#")continue;

					string[] split=l.Split(' ');
					if(split[0]=="tileset"){
						tileset=split[1];
						continue;
					}
					int[] row=new int[split.Length];
					for(int i=0;i<split.Length;i++)
						row[i]=int.Parse(split[i]);
					rows.Add(row);
				}
			}
			return new Map(gameState,new TileManager(gameState._graphics,tileset),rows.ToArray());
		}
	}
}
